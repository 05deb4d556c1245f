using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPaCarBD;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.AppServer.Open(port);
            car.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private int Login(string user)
        {
            object dataOut;
            string error;
            return car.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            object dataOut;
            string error;
            Assert.Equal(0, car.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "clave" }, (object[])dataOut);

            Assert.Equal(1, car.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Login refused: the user is empty", error);
        }
    }
}
