/*
 * Exposes a WCF service of contract IKNmPaCarWCF to COM clients. Every public method forwards to
 * the channel in com, adapts COM variant arguments such as DBNull or a single value to the
 * object[] shapes the contract declares, and raises failures as COMException. Set_Appserver must
 * run first to build the channel, and ProgramLogin saves its input so InicializaServer can rebuild
 * the channel and log in again with the same data. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL
 * repeat the call once after that reconnect on a CommunicationException or TimeoutException. Four
 * other AS_ methods do so only on a CommunicationException, and the rest do not retry. Dispose
 * releases the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KNmPaCarBD.ServiceReference;

namespace KNmPaCarBD
{
    /// <summary>
    /// AutoDual exposes the public members directly to COM, and the fixed ProgId and Guid keep the
    /// identity COM clients use stable.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
     ComVisible(true),
     ProgId("KNmPaCarBD.KNmPaCar"),
     Guid("5075FF80-A9A5-42D4-969B-BB37665B28C3")]
    public class KNmPaCar : IKNmPaCar, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Host and port from the last Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Receives the output of the repeated login in InicializaServer.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Channel to the service, null until Set_Appserver. Any forwarding call made before then
        /// fails with a NullReferenceException, which the general catch raises as a COMException.
        /// </summary>
        private IKNmPaCarWCF com;
        /// <summary>
        /// Login input that InicializaServer replays.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Error text of the repeated login, raised by InicializaServer when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Inactivity message appended to the exception type name when a call times out or, in
        /// several methods, cannot reach the service.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            // FaultException is caught before CommunicationException because it derives from it,
            // so a service fault becomes a COMException with the fault message and triggers no
            // reconnect.
            try
            {
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant
                // rather than Empty.
                return data ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // InicializaServer reconnects and the same call is repeated once. The repeat runs
                // inside the catch, so a second failure reaches the caller as the raw WCF
                // exception, not a COMException.
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data ?? DBNull.Value;
            }
              catch (TimeoutException ex)
            {
                InicializaServer();
                var data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return data ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull is replaced with an empty string first, so the wrapping below sends {""}
            // instead of {DBNull}.
            if (Params is DBNull)
                Params = "";
            // Normalises Params for the contract. An existing object[] is passed as is, and any
            // other single value v becomes {v}, so DBNull ends up as {""}.
            object[] Params2 = (Params is Object[] && !(Params is DBNull)) ? ((Object[])Params) : new Object[] { Params };
            try
            {
                var data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // The caller's Params comes back as an empty string, and whatever the service
                // writes into Params2 is not returned.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect and repeat once. The repeat is outside the try, so its failure
                // propagates unwrapped.
                InicializaServer();
                var data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return data;
            }
             catch (TimeoutException ex)
            {
                InicializaServer();
                var data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Data must be DBNull, which is sent as {""}, or an object[]. Any other value throws
            // InvalidCastException here, before the try, so it is not wrapped in a COMException.
            Object[] Params2 = (!(Data is DBNull)) ? ((Object[])Data) : new Object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, Params2);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a communication failure reconnects and retries; a timeout is reported with
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Params2);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Same handling as AS_DataRequest, with no arguments to adapt.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is sent as received, without the DBNull or array conversion used in
                // AS_GetRecords and AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Never reconnects: a communication failure is raised with its own message like a
                // fault, and a timeout with the inactivity message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Leaves com null, so Set_Appserver and then ProgramLogin are needed before any other
        /// call.
        /// </summary>
        public KNmPaCar()
        {
        }
        
        

        /// <summary>
        /// Recreates the channel from the stored address values and repeats the last login with the
        /// same input. A login result of 1, a rejection or a failed connection, raises its error
        /// text.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the old channel and builds a new one from the saved host and port.
            this.Set_Appserver(g_host, g_port);
            // Passing g_data_in makes ProgramLogin store the same input again, so every later
            // reconnect replays the same login.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IKNmPaCar Members

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel that a reconnect or a new address replaces is released first.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel built by ServiceWrapper for this host and port replaces the old one in
            // com, so all later calls use it.
            com = new ServiceWrapper<IKNmPaCarWCF>(host, port).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer can replay this input even when this
                // attempt fails.
                g_data_in = p_data_in;
                object[] pDataOUT;

                // p_data_in must be an object[]. Any other type throws InvalidCastException, which
                // is raised as a COMException with its message.
                int retorno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // An unreachable or timed-out service does not throw here. It returns 1, the error
                // text and 0 as output, which InicializaServer turns into a COMException.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDataIN2;
            // DBNull is sent as {""}. Any other non-array value throws InvalidCastException in the
            // else branch, outside the try, and is not wrapped.
            if (pDataIN is DBNull)
                pDataIN2 = new object[] { "" };
            else
                pDataIN2 = (object[])pDataIN;
            try
            {
                object[] pDataOUT2;
                int retorno = com.Generic(pDataIN2, out pDataOUT2);

                pDataOUT = pDataOUT2;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect: a communication failure is reported with the inactivity message,
                // like a timeout.
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Here and in the methods below, the exception type and the text are separated by
                // two spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;
                // pArrPrograma must be an object[]. The cast is inside the try, so a wrong type
                // surfaces as a COMException naming InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);

                pDataOUT = pDataOUT2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer unchanged after casting pDataIN to object[].
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing comes back from the service, so only a failure reaches the caller, as a
                // COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT2;
                // The service fills pStError and returns it with the status code, while failures
                // of the call itself are raised rather than written to pStError.
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike the other IKNmPaCar methods, a communication failure or timeout here
                // reconnects, logs in again and repeats the call once. The repeat is not guarded,
                // so its failure propagates unwrapped.
                InicializaServer();
                object[] pDataOUT2;
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] pDataOUT2;
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on it would throw. Otherwise Close
                // ends the session the contract requires.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }

            }


        }

        #endregion
    }
}
