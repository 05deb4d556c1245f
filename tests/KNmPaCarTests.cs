using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPaCarBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port and drives
    /// KNmPaCar as the COM client does: Set_Appserver, ProgramLogin, then the call.
    /// </summary>
    public class KNmPaCarTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmPaCar car = new KNmPaCar();

        public KNmPaCarTests()
        {
            // Port 0 makes the OS choose a free port. The listener is stopped at once so the
            // ServiceHost can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Open(port);
            // Set_Appserver is the first call on the client, before any test logs in.
            car.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for open sessions.
            host.Abort();
        }

        /// <summary>
        /// The result is ignored; tests that need a session pass a non-empty user.
        /// </summary>
        private void Login(string user)
        {
            object dataOut;
            string error;
            car.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            object dataOut;
            string error;
            Assert.Equal(0, car.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // The stub returns pDataIN as pDataOUT, so the sent array comes back unchanged.
            Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);

            Assert.Equal(1, car.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: the user is empty", error);

            // With the host closed, ProgramLogin reports failure as 1 instead of throwing.
            host.Close();
            Assert.Equal(1, car.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
        }

        [Fact]
        public void AS_GetRecords_SendsTheContractsValuesAndEmptiesParams()
        {
            Login("ana");
            int recsOut;
            object ownerData = "o";
            object parameters = DBNull.Value;
            // DBNull Params reach the stub as one empty value, which gives "1:". The null
            // CommandText joins as nothing, which leaves the two spaces.
            Assert.Equal("ana@clientes  1:", car.AS_GetRecords("clientes", 5, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(5, recsOut);
            // After the call, Params holds an empty string on the client, whatever the server did.
            Assert.Equal("", parameters);
            parameters = 7;
            // A single value is sent as a one-element array, which gives "1:7".
            Assert.Equal("ana@clientes SELECT 1:7", car.AS_GetRecords("clientes", 5, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            parameters = new object[] { "a", "b" };
            Assert.Equal("ana@clientes SELECT 2:a,b", car.AS_GetRecords("clientes", 5, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsTheAnswerOrDBNull()
        {
            Login("ana");
            int errorCount;
            object ownerData = "o";
            var delta = new byte[] { 1, 2, 3 };
            Assert.Equal(delta, car.AS_ApplyUpdates("clientes", delta, -1, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);
            // The stub returns the null delta, and the client turns the null into DBNull.Value.
            Assert.Equal(DBNull.Value, car.AS_ApplyUpdates("clientes", null, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void OtherProviderCalls_ReachTheServer()
        {
            Login("ana");
            Assert.Equal("clientes 1:", car.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal("clientes 2:a,b", car.AS_DataRequest("clientes", new object[] { "a", "b" }));
            object ownerData = "o";
            Assert.Equal("clientes o", car.AS_GetParams("clientes", ref ownerData));
            var row = new byte[] { 4, 5 };
            Assert.Equal(row, car.AS_RowRequest("clientes", row, 1, ref ownerData));
            object parameters = "";
            car.AS_Execute("clientes", "DELETE", ref parameters, ref ownerData);
            Assert.Equal("DELETE", parameters);
            // The stub's session collects each provider name used. Every call here used
            // "clientes", so it is the only name.
            Assert.Equal("clientes", car.AS_GetProviderNames());
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyValue()
        {
            Login("ana");
            object dataOut;
            // DBNull becomes an array holding one empty string, so the stub counts 1 value.
            Assert.Equal(1, car.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal(2, car.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            Login("ana");
            // The stub answers with its own DateTime.Now on the same machine, so a one-minute
            // window is enough.
            Assert.InRange(car.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            Login("ana");
            // No assertion: the test passes if the call throws nothing.
            car.ActualizarSalidas("PRG01");
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsThePaths()
        {
            Login("ana");
            object dataOut;
            car.BuscarPathProgramaArreglo(new object[] { "nomina" }, "?x", "A", "ana", out dataOut);
            // The stub builds each path as user type, "/", user code, "/", the program, then the
            // params.
            Assert.Equal(new object[] { "A/ana/nomina?x" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersCode()
        {
            Login("ana");
            // The stub answers with the number of values, here 3.
            Assert.Equal(3, car.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheServer()
        {
            Login("ana");
            car.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersAnswer()
        {
            Login("ana");
            object dataOut;
            string error;
            // The stub counts the values after the SQL text: 2 values minus the text gives 1.
            Assert.Equal(1, car.EjecutarSQL(new object[] { "UPDATE t SET a = @a", 1 }, out dataOut, out error));
            Assert.Equal(new object[] { "UPDATE t SET a = @a", 1 }, (object[])dataOut);
            Assert.Equal("", error);
        }

        private void Restart()
        {
            // Closing ends the session, and the new host starts with no login on it. A later call
            // succeeds only if the client logs in again.
            host.Close();
            host = AppServer.AppServer.Open(port);
        }

        [Fact]
        public void Reconnect_LogsInAgainAfterTheServerRestarts()
        {
            Login("ana");
            int count;
            object parameters = DBNull.Value, ownerData = "o", dataOut;
            string error;
            Restart();
            // "ana" in the answer shows that the client logged in again with the earlier user
            // before it retried the call.
            Assert.Equal("ana@clientes  1:", car.AS_GetRecords("clientes", 5, out count, 0, null, ref parameters, ref ownerData));
            Restart();
            Assert.Equal("d", car.AS_ApplyUpdates("clientes", "d", -1, out count, ref ownerData));
            Restart();
            // Only the SQL text is sent, so 0 values follow it.
            Assert.Equal(0, car.EjecutarSQL(new object[] { "DELETE FROM t" }, out dataOut, out error));
        }

        [Fact]
        public void Reconnect_RaisesTheServersTextWhenTheLoginIsRefused()
        {
            Login("ana");
            // The refused empty login still replaces the remembered one. After the restart the
            // client's repeated login is refused, and that refusal text becomes the COMException
            // message.
            Login("");
            Restart();
            int recsOut;
            object parameters = DBNull.Value, ownerData = "o";
            var ex = Assert.Throws<COMException>(() => car.AS_GetRecords("clientes", 5, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal("Login refused: the user is empty", ex.Message);
        }

        [Fact]
        public void ServerFaults_KeepTheirOwnMessage()
        {
            object dataOut;
            string error;
            // No login yet, so the stub faults. The text arrives exactly as the stub wrote it,
            // with no type name in front.
            Assert.Equal("Generic: no user has logged in on this session",
                Assert.Throws<COMException>(() => car.Generic(DBNull.Value, out dataOut)).Message);
            Login("ana");
            int recsOut;
            object parameters = DBNull.Value, ownerData = "o";
            Assert.Equal("AS_GetRecords: the provider name is empty",
                Assert.Throws<COMException>(() => car.AS_GetRecords("", 5, out recsOut, 0, null, ref parameters, ref ownerData)).Message);
            Assert.Equal("EjecutarSQL: the SQL text is empty",
                Assert.Throws<COMException>(() => car.EjecutarSQL(new object[] { "" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void OtherFailures_CarryTheExceptionsTypeName()
        {
            Login("ana");
            object dataOut;
            // The cast message is taken from the runtime, so the expected text matches whatever
            // wording it uses.
            var cast = Record.Exception(() => (object[])(object)"x").Message;
            Assert.Equal("System.InvalidCastException  " + cast,
                Assert.Throws<COMException>(() => car.BuscarPathProgramaArreglo("x", "", "A", "ana", out dataOut)).Message);
            host.Close();
            // With the host gone, the message ends with the client's fixed inactivity text after
            // two spaces.
            Assert.EndsWith("  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente",
                Assert.Throws<COMException>(() => car.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login("ana");
            car.Dispose();
            object dataOut;
            // After Dispose the channel is closed, so a call fails with a COMException whose
            // message names ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => car.Generic(DBNull.Value, out dataOut)).Message);
        }
    }
}
