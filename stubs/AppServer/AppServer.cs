// Stand-in for the application server, which can't be had here. It hosts IKNmPaCarWCF on
// net.tcp://localhost:PORT/IKNmPaCarWCF, one instance per session, and answers each call from
// what it received. It writes one line for each call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPaCarBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF hands a FaultException's own text to the client only with
    // IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmPaCarWCF
    {
        private string user;
        private readonly List<string> providers = new List<string>();

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("Listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKNmPaCarWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmPaCarWCF");
            host.Open();
            return host;
        }

        private static string Text(object[] values)
        {
            return values.Length + ":" + string.Join(",", values);
        }

        /// <summary>Logs the call and refuses it in a session without a login.</summary>
        private void Call(string operation, params object[] values)
        {
            Console.WriteLine(operation + " " + Text(values));
            if (user == null)
                throw new FaultException(operation + ": no user has logged in on this session");
        }

        private void Provider(string operation, string ProviderName, params object[] values)
        {
            Call(operation, new object[] { ProviderName }.Concat(values).ToArray());
            if (string.IsNullOrEmpty(ProviderName))
                throw new FaultException(operation + ": the provider name is empty");
            if (!providers.Contains(ProviderName))
                providers.Add(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Text(pDataIN));
            pDataOUT = pDataIN;
            var login = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(login))
            {
                pStError = "Login refused: the user is empty";
                return 1;
            }
            user = login;
            pStError = "";
            return 0;
        }

        /// <summary>Applies nothing: the delta comes back as the rejected rows.</summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Delta == null ? 0 : 1;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Text(Params), OwnerData);
            RecsOut = Count;
            return user + "@" + ProviderName + " " + CommandText + " " + Text(Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Provider("AS_DataRequest", ProviderName, Text(Data));
            return ProviderName + " " + Text(Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Provider("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + " " + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", Text(pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        /// <summary>The first value is the SQL text; the answer is the number of values after it.</summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
                throw new FaultException("EjecutarSQL: the SQL text is empty");
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length - 1;
        }
    }
}
