/*
 * Exposes a WCF application-server client to COM callers. Each public method forwards its
 * arguments to the channel in com, turning COM-style inputs such as DBNull or a single bare value
 * into the object arrays that the service contract expects. Set_Appserver must run first to build
 * the channel. ProgramLogin keeps its input so that InicializaServer can rebuild the channel and
 * log in again after a communication or timeout failure. Some methods then repeat their call once,
 * while others only report the failure. Errors that are not retried or handled reach the caller as
 * a COMException carrying the original message or the exception type name.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;


namespace RemoteBridge
{
	/// <summary>
	/// Registers the class with COM under a fixed GUID and ProgId. AutoDual generates a class
	/// interface, so COM clients can bind to it early or late.
	/// </summary>
	[Guid("FB153AA6-F8BD-445B-B2A4-D990FF41A5A4")]
    [ProgId("KNmHmovcBD.KNmHmovc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class AppServerBridge : IAppServerBridge, IAppServer, IDisposable
    {
        /// <summary>
        /// Holds the service channel. It stays null until Set_Appserver runs, and InicializaServer
        /// replaces it when the connection is re-established.
        /// </summary>
        private RemoteBridge.ServiceReference.IAppServerService com;
		/// <summary>
		/// Holds the last ProgramLogin input, so InicializaServer can repeat the login with the
		/// same data.
		/// </summary>
		object g_data_in;
		/// <summary>
		/// These receive the outputs of the automatic re-login in InicializaServer. Nothing else
		/// reads them.
		/// </summary>
		object g_data_out;
		string g_Txterror;

		/// <summary>
		/// These are kept by Set_Appserver so that InicializaServer can rebuild the channel with
		/// the same endpoint.
		/// </summary>
		string g_address;
		string g_serviceName;

		/// <summary>
		/// This fixed text is appended after the exception type name when a communication or
		/// timeout failure is reported to the caller.
		/// </summary>
		String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
			try
            {
				// A null reply becomes DBNull.Value, so COM callers receive an empty variant
				// instead of a null reference.
				object rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (rta == null)
					return DBNull.Value;
				return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the next one. If the order were swapped, server-side faults would
                // trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
			catch (System.ServiceModel.CommunicationException ex)
			{
				// Reconnects here but does not resend the update. The caller gets an error and
				// must apply the delta again.
				InicializaServer();
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (TimeoutException ex)
			{
				InicializaServer();
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            object[] array;
            // DBNull becomes "" and is then wrapped as { "" }. An existing object[] passes through
            // unchanged, and any other value is wrapped as a one-element array. For example,
            // Params = 5 is sent as { 5 }.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            if (Params is object[])
            {
                array = (object[])Params;
            }
            else
            {
                array = new object[]
                {
                    Params
                };
            }
            
			object rta;
			try
            {
                rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                // On success, the caller's Params is reset to "". Any parameter values the service
                // writes back into array are not returned.
                Params = "";
                return rta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				// The repeated call sits outside any handler, so a second failure reaches the
				// caller as the raw exception and is not converted to a COMException.
				rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return rta;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				Params = "";
				return rta;
			}
			catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // A DBNull input is sent as { "" }. Any value that is neither DBNull nor an object[]
            // fails the cast before the try block, so that error is not converted to a
            // COMException.
            object[] array;
            if (!(Data is System.DBNull))
            {
                array = (object[])Data;
            }
            else
            {
                array = new object[]
                {
                    ""
                };
            }
			try
			{
				return com.AS_DataRequest(ProviderName, array);
			}
			catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				// Sends the request once more on the new channel. Timeouts below only report the
				// failure; they do not reconnect.
				return com.AS_DataRequest(ProviderName, array);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
        }

        public object AS_GetProviderNames()
        {
            try
			{
				return com.AS_GetProviderNames();
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				// Reconnects and asks again once. An error from this second call propagates
				// unwrapped.
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
			try
			{
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				// OwnerData goes to the second call as it stands after the failed one.
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
			try
			{
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				InicializaServer();
				// Retries the row request once after rebuilding the channel and logging in again.
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
			try
			{
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// Communication failures here are reported without reconnecting, so the command is
				// not re-executed.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
			try
			{
				// Stores the input before the call so that a later InicializaServer can repeat
				// this login even if the call fails.
				g_data_in = p_data_in;
				object[] pDataOUT;
				int rta = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
				p_data_out = pDataOUT;
				return rta;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// Connection failures do not throw. The method returns 0, puts a boxed 0 in
				// p_data_out and passes on the exception text, so InicializaServer, which only
				// throws on 1, lets its caller go ahead with the retry.
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (TimeoutException ex)
			{
				p_data_out = 0;
				p_txtError = ex.Message;
				return 0;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] array;
            // A DBNull input is sent as { "" }, matching AS_DataRequest.
            if (pDataIN is System.DBNull)
            {
                array = new object[]
                {
                    ""
                };
            }
            else
            {
                array = (object[])pDataIN;
            }
			try
			{
				object[] pDataOUT2;
				int rta = com.Generic(array, out pDataOUT2);
				pDataOUT = pDataOUT2;
				return rta;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// Generic never reconnects. Both transport failures are reported with the
				// inactivity text.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

        public DateTime BuscarFechaServidor()
        {
			try
			{
				return com.BuscarFechaServidor();
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				// From this method onward, failures are reported with two spaces between the type
				// name and the text, and none of them reconnect.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

        public void ActualizarSalidas(string pStCodProg)
        {
			try
			{
				com.ActualizarSalidas(pStCodProg);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
			try
			{
				object[] pDataOUT2;
				// The array that the service returns is passed back to COM as a single object.
				com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
				pDataOUT = pDataOUT2;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

        public int GenerarRMT(object pDataIN)
        {
			try
			{
				// A non-array input throws InvalidCastException inside the try block, which the
				// last handler converts to a COMException.
				return com.GenerarRMT((object[])pDataIN);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

        public void AsignaEmpresa(object pDataIN)
        {
			try
			{
				// Forwards the input array to the service. No result comes back, and there is no
				// retry.
				com.AsignaEmpresa((object[])pDataIN);
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
			try
			{
				object[] pDataOUT2;
				int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
				pDataOUT = pDataOUT2;
				return rta;
			}
			catch (System.ServiceModel.FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (System.ServiceModel.CommunicationException)
			{
				// Both transport failures lead to a reconnect and one repeat of the same SQL
				// request. The repeated call's exceptions propagate unwrapped.
				InicializaServer();
				object[] pDataOUT2;
				int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
				pDataOUT = pDataOUT2;
				return rta;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				object[] pDataOUT2;
				int rta = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
				pDataOUT = pDataOUT2;
				return rta;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
			}
		}

		/// <summary>
		/// Rebuilds the channel from the stored endpoint, then logs in again with the stored input.
		/// This needs Set_Appserver and ProgramLogin to have run earlier.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_address, g_serviceName);
			// Only a login result of 1 raises an error, carrying the text the service returned. A
			// result of 0 from a failed connection lets the caller's retry go ahead.
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1) {
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
			}
		}

		public void Set_Appserver(string address, string serviceName)
		{
			g_address = address;
			g_serviceName = serviceName;
			// Replaces the current channel with one created by ServiceWrapper for this address and
			// service name.
			com = new ServiceWrapper<RemoteBridge.ServiceReference.IAppServerService>(address, serviceName).Channel;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
        {
		}

        public void Dispose()
        {
			if (com != null)
			{
				// The cast assumes the channel object also implements IClientChannel.
				System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
				// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
				// instead of closed.
				if (channel.State == System.ServiceModel.CommunicationState.Faulted)
				{
					channel.Abort();
				}
				else
				{
					channel.Close();
				}
			}
		}
    }
}
