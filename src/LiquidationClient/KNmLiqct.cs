/*
 * Exposes a WCF liquidation service to COM clients: a COM-visible class forwards each call over a
 * sessionful channel and turns WCF failures into COMException. Set_Appserver must run first to
 * build the channel and record host and port, then ProgramLogin opens the session and records its
 * input. InicializaServer replays those recorded values to rebuild the channel and log in again
 * when some calls hit a communication or timeout error, and the call is then retried once. Other
 * calls report such errors with a fixed inactivity message instead, and Dispose closes or aborts
 * the channel.
 */
using KactusDiscovery;
using LiquidationClient.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace LiquidationClient {
    #region INTERFACE

    /// <summary>
    /// Interface published to COM under a fixed GUID; registered COM clients bind to that GUID, so
    /// changing it or its members' signatures breaks them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.GuidAttribute("70BC74B7-D0FA-46E6-B90A-37070655FE3A")]
    public interface ILiquidationProxy {
        void Set_Appserver(string host, string port);

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        int Generic(object pDataIN, out object pDataOUT);

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        DateTime BuscarFechaServidor();

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        void ActualizarSalidas(string pStCodProg);

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        void BuscarPathProgramaArreglo(object pArrPrograma,
                                        string pStParams, string pStTipUsua, string pStCodUsua,
                                        out object pDataOUT);

        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        int GenerarRMT(object pDataIN);
        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        void AsignaEmpresa(object pDataIN);
        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    #endregion

    /// <summary>
    /// AutoDual publishes a class interface with all public members, so the AS_ methods are
    /// reachable from COM as well as ILiquidationProxy; the ProgId allows late-bound creation by
    /// name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.GuidAttribute("9C33A22B-E560-48F3-95CC-87FB80748D8C")]
    [System.Runtime.InteropServices.ProgId("KNmLiqctBD.KNmLiqct")]
    public class KNmLiqct : LiquidationClient.ILiquidationProxy, Midas.IAppServer, IDisposable {

        /// <summary>
        /// Null until Set_Appserver runs; any call before that fails inside its try and reaches the
        /// caller as a COMException, while Dispose checks for null.
        /// </summary>
        private ILiquidationWcf com;
        public KNmLiqct() { }

        /// <summary>
        /// Este metodo reinicializa el enpoint de conexion con los datos de la ultima conexion y vuelve a iniciar sesion
        /// </summary>
        private void InicializaServer() {
            // A new channel starts a new session under the contract's required session mode, so
            // login must be repeated on it before the retried call.
            Set_Appserver(g_host, g_port);
            // Replays the recorded login input; only a result of 1 is treated as a failed login,
            // and the error text from the service becomes the COMException message.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Este metodo crea el enpoint de conexion en tiempo de ejecucion con datos pasados por parametro
        /// </summary>
        public void Set_Appserver(string host, string port) {
            g_host = host;
            g_port = port;
            // Replaces the channel without closing the previous one, and every later call goes
            // through this new channel.
            com = new ServiceWrapper<ILiquidationWcf>(host, port).Channel;
        }

        /// <summary>
        /// Si falla la comunicacion se reinicializa el enpoint de conexion y se reintenta la llamada una sola vez
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            try {
                var val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so a COM caller receives a null
                // variant rather than an empty one.
                return val == null ? DBNull.Value : val;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // Reconnects and retries once; an exception from the retry is thrown inside this
                // catch block, so it skips the later clauses and reaches the caller unwrapped.
                InicializaServer();
                var val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return val == null ? DBNull.Value : val;
            } catch (TimeoutException ex) {
                InicializaServer();
                var val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return val == null ? DBNull.Value : val;
            } catch (Exception ex) {
                // Any other error keeps its type name in the text, joined to the message with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
            // Normalizes COM inputs: a null CommandText becomes empty, and DBNull Params becomes
            // an empty string that is then wrapped below.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // An object[] is passed as is, and any other value is wrapped as the single element;
            // for example Params = 5 is sent as {5}, and DBNull is sent as {""}.
            object[] pars = new object[1];
            if (Params is object[] && !(Params is DBNull))
                pars = (object[])Params;
            else
                pars[0] = Params;
            try {
                var val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                // On success the caller's Params always comes back as an empty string, and the
                // array returned through pars is not handed back.
                Params = "";
                return val;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                InicializaServer();
                var val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return val;
            } catch (TimeoutException ex) {
                InicializaServer();
                var val = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return val;
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data) {
            object[] pars;
            // A non-array Data fails this cast before the try, so the InvalidCastException reaches
            // the caller without being turned into a COMException.
            if (!(Data is DBNull))
                pars = (object[])Data;
            else {
                pars = new object[1];
                pars[0] = "";
            }
            try {
                return com.AS_DataRequest(ProviderName, pars);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // Only communication errors reconnect and retry here, while a timeout is reported
                // with the fixed inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pars);
            } catch (TimeoutException ex) {
                // The text is the exception type name followed by the fixed Message field, not the
                // exception's own message.
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetProviderNames() {
            try {
                return com.AS_GetProviderNames();
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // Same single retry after reconnecting as in AS_DataRequest, so a dropped session
                // is restored transparently.
                InicializaServer();
                return com.AS_GetProviderNames();
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // AS_Execute never reconnects, and a communication error is reported with its own
                // message.
                throw new COMException(ex.Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Replay state: login input, host and port are stored so InicializaServer can rebuild the
        /// session after a failure.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receives the output of replayed logins only, and nothing reads it afterwards.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;
        private string g_host = null;
        private string g_port = null;
        /// <summary>
        /// Fixed session-inactivity text used in many timeout and communication errors in place of
        /// the exception's message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
            try {
                // Stored before the call, so a later reconnect replays this input even if this
                // login fails.
                g_data_in = p_data_in;
                object[] dataOut;
                // A non-array p_data_in fails this cast and is reported as a COMException by the
                // last catch.
                var val = com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return val;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // Communication and timeout failures return 0 with the error text and a boxed 0 as
                // output instead of throwing; InicializaServer only treats 1 as failure, so in
                // that case it goes on to the retried call.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            } catch (TimeoutException ex) {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            } catch (Exception ex) {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT) {
            object[] pars;
            // DBNull input is sent as the one-element array {""}; any non-array input fails this
            // cast before the try.
            if (pDataIN is DBNull) {
                pars = new object[1];
                pars[0] = "";
            } else
                pars = (object[])pDataIN;
            try {
                object[] dataOut;
                var val = com.Generic(pars, out dataOut);
                pDataOUT = dataOut;

                return val;

            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // No reconnect here; communication and timeout errors both report the fixed
                // inactivity text after the type name.
                throw new COMException(ex.GetType().FullName + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor() {
            try {

                return com.BuscarFechaServidor();

            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                // This group of methods separates type name and message with two spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public  void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                // No retry; like the other calls in this group, a channel failure surfaces as the
                // inactivity message.
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma,
                string pStParams, string pStTipUsua, string pStCodUsua,
                out object pDataOUT) {

            try {
                // The cast is inside the try, so a non-array argument surfaces as a COMException
                // naming InvalidCastException.
                object[] pars = (object[])pArrPrograma;
                object[] dataOut;

                com.BuscarPathProgramaArreglo(pars,
                                pStParams, pStTipUsua, pStCodUsua,
                                out dataOut);

                // The output array is handed to COM as a plain object.
                pDataOUT = dataOut;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (CommunicationException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (TimeoutException ex) {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            } catch (Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Casts inside the try for the same reason as BuscarPathProgramaArreglo, and there
                // is no reconnect on channel errors.
                object[] pars = (object[])pDataIN;
                return com.GenerarRMT(pars);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }            
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same pattern: a cast inside the try, and channel errors are reported with the
                // inactivity message.
                object[] pars = (object[])pDataIN;
                com.AsignaEmpresa(pars);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {

                object[] pars = (object[])pDataIN;
                object[] dataOut;

                // The service's return code and error text are passed straight back to the caller.
                int i = com.EjecutarSQL(pars, out dataOut, out pStError);

                pDataOUT = dataOut;

                return i;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects, then repeats the full cast and call once; a failure in this retry
                // escapes this catch block unwrapped.
                InicializaServer();

                object[] pars = (object[])pDataIN;
                object[] dataOut;
                int i = com.EjecutarSQL(pars, out dataOut, out pStError);
                pDataOUT = dataOut;
                return i;
            }
            catch (TimeoutException ex)
            {
                // Timeouts get the same single reconnect and retry as communication errors.
                InicializaServer();

                object[] pars = (object[])pDataIN;
                object[] dataOut;
                int i = com.EjecutarSQL(pars, out dataOut, out pStError);
                pDataOUT = dataOut;
                return i;
            }
            catch (Exception ex)
            {
                // Any other exception, including a failed cast, becomes a COMException with its
                // type name and message.
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Dispose()
        {
            if (com != null)
            {
                // The channel is also an IClientChannel, which gives access to its state and to
                // Close and Abort.
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted instead.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                // Closes the channel normally, which also ends the service session.
                channel.Close();
            }
        }

    }
}
