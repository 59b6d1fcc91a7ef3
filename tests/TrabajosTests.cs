/*
 * Exercises each call of LiquidationClient.KNmLiqct against a local KNmLiqctWCF host on port 8741,
 * whose answers are built from the arguments sent, so every assertion checks that values make the
 * round trip through the client. xUnit creates a new instance, and so a new host, for each test,
 * and Dispose aborts it. Conecta is shared with ReconexionTests; it sets the address and logs in
 * without checking the result, so a test can start with a session the server never accepted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmLiqct.Tests {
    public class TrabajosTests : IDisposable {
        private ServiceHost host = KNmLiqctWCF.Program.AbrirHost(8741);

        public void Dispose() {
            host.Abort();
        }

        internal static LiquidationClient.KNmLiqct Conecta(string port, string usuario) {
            var server = new LiquidationClient.KNmLiqct();
            server.Set_Appserver("localhost", port);
            object dataOut;
            string error;
            server.ProgramLogin(new object[] { usuario }, out dataOut, out error);
            return server;
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosOElError() {
            var server = new LiquidationClient.KNmLiqct();
            server.Set_Appserver("localhost", "8741");
            object dataOut;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "admin", "1" }, out dataOut, out error));
            // A successful login returns pDataIN unchanged, so both items come back.
            Assert.Equal(new object[] { "admin", "1" }, (object[])dataOut);

            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void Midas_EscribeYLee() {
            var server = Conecta("8741", "admin");
            byte[] delta = { 0x96, 0x19, 0xE0, 0xBD };
            int errorCount, recsOut;
            object ownerData = "", pars = new object[] { 1, "a" };
            // The test server returns null here, and the client is expected to hand it to the
            // caller as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dspEmpleados", delta, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            // The delta stored above comes back by provider name. recsOut is the count of the two
            // items in pars, ownerData is set to the command text, and pars is expected back as an
            // empty string.
            Assert.Equal(delta, server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT 1", ref pars, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("SELECT 1", ownerData);
            Assert.Equal("", pars);
            Assert.Equal("dspEmpleados", server.AS_GetProviderNames());
            Assert.Equal("dspEmpleados", server.AS_GetParams("dspEmpleados", ref ownerData));
            Assert.Equal(delta, server.AS_RowRequest("dspEmpleados", delta, 1, ref ownerData));
            Assert.Equal(3, server.AS_DataRequest("dspEmpleados", new object[] { 1, 2, 3 }));
            server.AS_Execute("dspEmpleados", "DELETE", ref pars, ref ownerData);
            // AS_Execute replaces Params with the command text.
            Assert.Equal("DELETE", pars);
        }

        [Fact]
        public void LlamadasConDatos_DevuelvenSuRespuesta() {
            var server = Conecta("8741", "admin");
            object dataOut;
            string error;
            Assert.Equal(2, server.Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, (object[])dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            server.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "admin", out dataOut);
            // Each path is the user type, the user code and the program joined by slashes,
            // followed by ? and the parameters, for example A + / + admin + / + NM001 + ? + p.
            Assert.Equal(new object[] { "A/admin/NM001?p", "A/admin/NM002?p" }, (object[])dataOut);
        }

        [Fact]
        public void FechaEmpresaYSalidas_Completan() {
            var server = Conecta("8741", "admin");
            // The server and the test share one clock, so a minute leaves room for the call's
            // delay.
            Assert.True(Math.Abs((server.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            server.AsignaEmpresa(new object[] { "420" });
            server.ActualizarSalidas("NM001");
        }

        [Fact]
        public void Dispose_CierraLaSesion() {
            var server = Conecta("8741", "admin");
            server.Dispose();
            object dataOut;
            var ex = Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void FalloDelServidor_LlegaComoCOMException() {
            // The empty user makes the login fail, so the server rejects the next call and its
            // fault message arrives unchanged in the COMException.
            var server = Conecta("8741", "");
            var ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("La sesion no ha sido iniciada", ex.Message);
        }

        [Fact]
        public void DBNull_VaComoUnItemVacio() {
            var server = Conecta("8741", "admin");
            object dataOut;
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            Assert.Equal(1, server.AS_DataRequest("dspEmpleados", DBNull.Value));

            int recsOut;
            object ownerData = "", pars = DBNull.Value;
            // ownerData and pars are both expected back as empty strings, and recsOut of 1 shows
            // that DBNull reached the server as a one-item array.
            server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref pars, ref ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal("", pars);
            Assert.Equal("", ownerData);
        }
    }
}
