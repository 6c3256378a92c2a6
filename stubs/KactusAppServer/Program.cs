// Stand-in for the Kactus application server: hosts the service KNmHmovcWCF (contract IAppServerService)
// over net.tcp, one instance per session, and answers from what it is sent. Usage: KactusAppServer PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using RemoteBridge.ServiceReference;

namespace KactusAppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly Dictionary<string, byte[]> packets = new Dictionary<string, byte[]>();
        string user;

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("login first");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacio";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (packets)
                packets[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            byte[] packet;
            lock (packets)
                if (!packets.TryGetValue(ProviderName, out packet))
                    throw new FaultException("no data for provider " + ProviderName);
            RecsOut = 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string address = "net.tcp://localhost:" + args[0] + "/KNmHmovcWCF";
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            // Mono's listener can miss a connection that comes in just as it starts to wait for one, and takes it up
            // when that wait, as long as ReceiveTimeout, ends; NetTcpBinding's transaction flow element hides that timeout.
            CustomBinding binding = new CustomBinding(new NetTcpBinding(SecurityMode.Transport));
            binding.Elements.Remove<TransactionFlowBindingElement>();
            binding.ReceiveTimeout = TimeSpan.FromSeconds(1);
            host.AddServiceEndpoint(typeof(IAppServerService), binding, address);
            host.Open();
            Console.WriteLine("KactusAppServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
