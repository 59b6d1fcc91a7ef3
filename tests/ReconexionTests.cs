/*
 * Checks how LiquidationClient.KNmLiqct recovers when the server loses its session. Each test logs
 * in against a local host on port 8742, then aborts and reopens that host, so the new per-session
 * service object has no user. The tests expect data calls to log in again and retry. A failed
 * re-login should surface as a COMException carrying the server's message, and Generic should
 * report the inactivity instead of retrying.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmLiqct.Tests {
    public class ReconexionTests : IDisposable {
        /// <summary>
        /// Port 8742 differs from the one TrabajosTests uses, so both classes can host at once when
        /// xUnit runs them in parallel.
        /// </summary>
        private ServiceHost host = KNmLiqctWCF.Program.AbrirHost(8742);

        public void Dispose() {
            host.Abort();
        }

        private void ReiniciaHost() {
            host.Abort();
            host = KNmLiqctWCF.Program.AbrirHost(8742);
        }

        private LiquidationClient.KNmLiqct ConectaYReinicia(string usuario) {
            var server = TrabajosTests.Conecta("8742", usuario);
            ReiniciaHost();
            return server;
        }

        [Fact]
        public void SesionPerdida_ReconectaYReintenta() {
            var server = ConectaYReinicia("admin");
            int recsOut;
            object ownerData = "", pars = new object[] { 1, 2 }, dataOut;
            string error;
            Assert.Null(server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref pars, ref ownerData));
            Assert.Equal(2, recsOut);

            ReiniciaHost();
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        }

        [Fact]
        public void ReloginRechazado_LlegaComoCOMException() {
            var server = ConectaYReinicia("");
            int recsOut;
            object ownerData = "", pars = "";
            var ex = Assert.Throws<COMException>(() => server.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref pars, ref ownerData));
            Assert.Equal("Falta el usuario", ex.Message);
        }

        [Fact]
        public void SinReintento_InformaLaInactividadYDisposeNoFalla() {
            var server = ConectaYReinicia("admin");
            object dataOut;
            var ex = Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out dataOut));
            Assert.EndsWith("por favor ingrese nuevamente", ex.Message);
            server.Dispose();
        }
    }
}
