// Stand-in for the Kactus liquidation app server (the maker's WCF server, not on this machine):
// it hosts ILiquidationWcf on net.tcp for localhost and computes each answer from what it is sent.
using LiquidationClient.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

namespace KNmLiqctWCF {
    public class Program {
        public static void Main(string[] args) {
            ServiceHost host = AbrirHost(int.Parse(args[0]));
            Console.WriteLine("KNmLiqctWCF escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Abre el host en la misma direccion que arma KactusDiscovery.ServiceWrapper para localhost y el puerto
        /// </summary>
        public static ServiceHost AbrirHost(int port) {
            ServiceHost host = new ServiceHost(typeof(LiquidationWcf));
            string path = ":" + port + "/" + typeof(ILiquidationWcf).Name;
            // Mono escucha en todas las interfaces cuando el host es "localhost": se escucha solo en 127.0.0.1
            host.AddServiceEndpoint(typeof(ILiquidationWcf), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost" + path, new Uri("net.tcp://127.0.0.1" + path));
            host.Open();
            return host;
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class LiquidationWcf : ILiquidationWcf {
        private string usuario;
        private string empresa;
        private Dictionary<string, object> datos = new Dictionary<string, object>();

        /// <summary>
        /// Escribe la llamada recibida y la rechaza si la sesion no ha iniciado con ProgramLogin
        /// </summary>
        private void Recibe(string operacion, params object[] args) {
            Console.WriteLine("{0} usuario={1}{2} {3}", operacion, usuario,
                empresa == null ? "" : " empresa=" + empresa, string.Join(" ", args.Select(Texto)));
            if (usuario == null && operacion != "ProgramLogin")
                throw new FaultException("La sesion no ha sido iniciada");
        }

        private static string Texto(object valor) {
            if (valor is byte[])
                return "byte[" + ((byte[])valor).Length + "]";
            if (valor is object[])
                return "[" + string.Join(",", ((object[])valor).Select(Texto)) + "]";
            return valor == null ? "null" : valor.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Recibe("ProgramLogin", pDataIN);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string)) {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Recibe("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Recibe("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            OwnerData = CommandText;
            object val;
            return datos.TryGetValue(ProviderName, out val) ? val : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Recibe("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames() {
            Recibe("AS_GetProviderNames");
            return string.Join(",", datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Recibe("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Recibe("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Recibe("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Recibe("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Recibe("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Recibe("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Recibe("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN) {
            Recibe("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            Recibe("AsignaEmpresa", pDataIN);
            empresa = Texto(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Recibe("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
