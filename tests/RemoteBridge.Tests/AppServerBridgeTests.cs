/*
 * Runs AppServerBridge against the KactusAppServer program, started under mono on a free loopback
 * port. StandIn picks the port, starts the process and waits until it is listening; Connect
 * returns a bridge logged in as the given user, and Dispose followed by Start restarts the server
 * on the same port. The tests compare what the bridge returns with what that server echoes, and
 * check how server faults, calls after Dispose and a restarted server show up to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace RemoteBridge.Tests
{
    // The stand-in Kactus application server, run as its own process, one for each test: Mono's listener
    // can lose a connection that comes in while it closes another session.
    public class StandIn : IDisposable
    {
        /// <summary>
        /// Chosen once and reused by every Start, so a restarted server listens where existing
        /// bridges were connected.
        /// </summary>
        public readonly int Port;
        Process process;

        public StandIn()
        {
            // Binding port 0 lets the OS pick a free loopback port; stopping the listener frees it
            // for the server process.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KactusAppServer.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { RedirectStandardOutput = true, UseShellExecute = false });
            // Blocks until KactusAppServer prints its first line, written only after host.Open(),
            // so the endpoint is open once Start returns.
            process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            process.Kill();
            // Waiting for the exit makes sure the old server is gone before Start launches a new
            // one on the same Port.
            process.WaitForExit();
        }

        public AppServerBridge Connect(string user)
        {
            AppServerBridge bridge = new AppServerBridge();
            // Host, port and service name match the net.tcp address that KactusAppServer's Main
            // listens on.
            bridge.Set_Appserver("localhost:" + Port, "KNmHmovcWCF");
            object dataOut;
            string error;
            Assert.Equal(0, bridge.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            return bridge;
        }
    }

    public class AppServerBridgeTests
    {
        [Fact]
        public void ConnectAndLogIn()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                object dataOut;
                string error;
                // An empty user name makes the server return 1 with a non-empty error text.
                Assert.Equal(1, bridge.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
                Assert.NotEmpty(error);
                bridge.Dispose();
            }
        }

        [Fact]
        public void SaveChangesAndReadRecords()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                byte[] packet = Encoding.UTF8.GetBytes("<DATAPACKET/>");
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // The server stores the Delta bytes under the provider name and returns null,
                // which the test expects back as DBNull.Value.
                Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("dspLeer", packet, -1, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                // Reading the same provider name returns the stored bytes unchanged, and the
                // server always reports one record.
                Assert.Equal(packet, bridge.AS_GetRecords("dspLeer", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                bridge.Dispose();
            }
        }

        [Fact]
        public void ProviderRequests()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                int errorCount;
                object ownerData = null, parameters = null;
                // Applying an update first puts dspProveedor into the server's provider table,
                // which AS_GetProviderNames returns joined with commas.
                bridge.AS_ApplyUpdates("dspProveedor", new byte[] { 1 }, -1, out errorCount, ref ownerData);
                Assert.Contains("dspProveedor", (string)bridge.AS_GetProviderNames());
                Assert.Equal("dspProveedor", bridge.AS_GetParams("dspProveedor", ref ownerData));
                Assert.Equal(7, bridge.AS_RowRequest("dspProveedor", 7, 0, ref ownerData));
                // The server returns the length of the array it receives, so 1 means DBNull.Value
                // arrived as a one-element array.
                Assert.Equal(1, bridge.AS_DataRequest("dspProveedor", DBNull.Value));
                bridge.AS_Execute("dspProveedor", "DELETE FROM T", ref parameters, ref ownerData);
                // The server writes CommandText into OwnerData, so the ref argument comes back
                // holding the SQL text.
                Assert.Equal("DELETE FROM T", ownerData);
                bridge.Dispose();
            }
        }

        [Fact]
        public void ProgramOperations()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                object dataOut;
                string error;
                // Generic echoes its input and returns its length, so DBNull.Value reaches the
                // server as a one-element array holding an empty string.
                Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.Equal(2, bridge.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1", 5 }, dataOut);
                // The server returns its own DateTime.Now; both processes run on this machine, so
                // a minute either side allows for call time.
                Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                bridge.ActualizarSalidas("NOM001");
                bridge.BuscarPathProgramaArreglo(new object[] { "NOM001" }, "", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "NOM001" }, dataOut);
                Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
                bridge.AsignaEmpresa(new object[] { 1 });
                bridge.Dispose();
            }
        }

        [Fact]
        public void ServerFaultReachesCallerAsComException()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                int recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // The fresh server process has stored nothing, so its lookup throws a
                // FaultException whose message must arrive unchanged in the COMException.
                COMException ex = Assert.Throws<COMException>(() => bridge.AS_GetRecords("dspNinguno", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal("no data for provider dspNinguno", ex.Message);
                bridge.Dispose();
            }
        }

        [Fact]
        public void CallAfterDisposeThrowsComException()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge bridge = server.Connect("ana");
                bridge.Dispose();
                // BuscarFechaServidor needs no login on the server, so this exception has to come
                // from the disposed bridge itself.
                Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            }
        }

        [Fact]
        public void LostSessionReconnectsAndLogsInAgainOrReportsInactivity()
        {
            using (StandIn server = new StandIn())
            {
                AppServerBridge reconnecting = server.Connect("ana");
                AppServerBridge plain = server.Connect("ana");
                AppServerBridge saving = server.Connect("ana");
                // Restarting the process drops every session and all stored packets while the
                // three bridges still hold their old connections.
                server.Dispose();
                server.Start();

                object dataOut;
                string error;
                // The new server checks login on EjecutarSQL, so an echoed result means this
                // bridge opened a new session and logged in again.
                Assert.Equal(1, reconnecting.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                COMException ex = Assert.Throws<COMException>(() => plain.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);

                // A lost AS_ApplyUpdates may have been applied already: it is not sent again, the session is renewed.
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                ex = Assert.Throws<COMException>(() => saving.AS_ApplyUpdates("dspLeer", new byte[] { 1 }, -1, out errorCount, ref ownerData));
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
                // This fault comes from the provider lookup, past the login check, so the session
                // is new and logged in while dspLeer was never stored.
                ex = Assert.Throws<COMException>(() => saving.AS_GetRecords("dspLeer", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal("no data for provider dspLeer", ex.Message);
            }
        }
    }
}
