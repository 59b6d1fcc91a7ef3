// Hace la parte del cliente Delphi MIDAS, que crea KNmLiqctBD.KNmLiqct por COM:
// mono example/bin/Debug/net48/KNmLiqctExample.exe HOST PORT USER
using LiquidationClient;
using System;

namespace KNmLiqctExample {
    public class Program {
        public static int Main(string[] args) {
            // One KNmLiqct object is reached through both interfaces. The address must be set
            // before ProgramLogin, and the test server refuses every other call until a login
            // succeeds.
            KNmLiqct server = new KNmLiqct();
            ILiquidationProxy proxy = server;
            Midas.IAppServer appServer = server;

            proxy.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            if (proxy.ProgramLogin(new object[] { args[2] }, out dataOut, out error) != 0) {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }

            int errorCount, recsOut;
            // pars starts as DBNull.Value, which the tests expect the client to send as a one-item
            // array holding an empty string.
            object ownerData = "", pars = DBNull.Value;
            object delta = new byte[] { 0x96, 0x19, 0xE0, 0xBD, 1, 0, 0, 0 };
            // With the local test server, the delta is stored under the provider name
            // dspEmpleados, so the AS_GetRecords call below with that name is expected to return
            // the same bytes.
            appServer.AS_ApplyUpdates("dspEmpleados", delta, -1, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + BitConverter.ToString((byte[])delta) + ", errores " + errorCount);
            byte[] data = (byte[])appServer.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref pars, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(data));
            Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
            int filas = proxy.EjecutarSQL(new object[] { "SELECT * FROM NM_CONTR" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + filas + " " + ((object[])dataOut)[0]);

            server.Dispose();
            return 0;
        }
    }
}
