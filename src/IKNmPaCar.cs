/*
 * Declares the fixed-GUID COM interface that KNmPaCar implements; object parameters let COM
 * variants through, and the class casts them to the service's object[] arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPaCarBD
{
    [ComVisible(true),
    Guid("121CAEEA-CD93-41E5-87D6-C7504EC7D566")]
    public interface IKNmPaCar
    {
        
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Yields 1 with error text when the service is unreachable, and InicializaServer treats 1
        /// as a failure.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
