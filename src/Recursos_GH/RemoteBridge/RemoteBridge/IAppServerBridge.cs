/*
 * Declares the COM-visible bridge operations that sit beside the IAppServer members.
 * AppServerBridge implements them by forwarding each call to the WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace RemoteBridge
{
    [Guid("0D304885-081D-4DF3-A68C-3BD2A563110F")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that the others
        /// use.
        /// </summary>
        void Set_Appserver(string address, string serviceName);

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
