// Does what the MIDAS client does with the COM class KNmHmovcBD.KNmHmovc.
// Usage: RemoteBridgeExample ADDRESS SERVICE USER PASSWORD TEXT
using System;
using System.Text;
using RemoteBridge;

public static class Program
{
    public static void Main(string[] args)
    {
        AppServerBridge bridge = new AppServerBridge();
        // args[0] is the server's host or host:port and args[1] the service name; the
        // KactusAppServer program listens under the name KNmHmovcWCF.
        bridge.Set_Appserver(args[0], args[1]);
        object loginOut;
        string error;
        int login = bridge.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + error);

        int errorCount, recsOut;
        object ownerData = null, records = DBNull.Value;
        // TEXT is sent as UTF-8 bytes in the Delta, and KactusAppServer stores those bytes under
        // the provider name dspEjemplo.
        bridge.AS_ApplyUpdates("dspEjemplo", Encoding.UTF8.GetBytes(args[4]), -1, out errorCount, ref ownerData);
        Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors");
        // Reading the same provider name back makes KactusAppServer return the bytes stored above
        // with RecsOut 1, so TEXT is printed again.
        byte[] packet = (byte[])bridge.AS_GetRecords("dspEjemplo", -1, out recsOut, 0, null, ref records, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " record(s): " + Encoding.UTF8.GetString(packet));
        Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
        bridge.Dispose();
    }
}
