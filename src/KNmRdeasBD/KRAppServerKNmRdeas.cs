/*
 * Exposes a COM-callable object that forwards each call to a WCF channel with the same operations,
 * reshaping COM variant arguments such as DBNull or single values into the object[] forms the
 * contract needs. Set_Appserver must run first because it stores the server and port and builds
 * the channel. ProgramLogin also saves its input, so that on a CommunicationException or
 * TimeoutException some methods can call InicializaServer to rebuild the channel, log in again
 * with that input and retry once. Other methods report the failure as a COMException instead.
 * Dispose closes the channel, or aborts it if it has faulted.
 */
namespace KNmRdeasBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;

    /// <summary>
    /// COM contract published to callers. The fixed Guid keeps the interface identity stable across
    /// registrations. The class below also carries these members on its AutoDual class interface.
    /// </summary>
    [Guid("C6651179-A57A-4057-A438-C66571F52CEF")]
    [ComVisible(true)]
    public interface IKNmRdeas
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// Holds one WCF channel plus the login data needed to rebuild it. Each public method passes
    /// the FaultException text through unchanged. Methods that retry run the second call outside
    /// any try, so a second failure reaches the caller as the raw .NET exception rather than a
    /// COMException.
    /// </summary>
    [Guid("392106E3-071C-44D2-80C5-BB6F01B475F0")]
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmRdeasBD.KNmRdeas")]
    public class KNmRdeas : IKNmRdeas, IDisposable, Midas.IAppServer
    {
        #region Manejo de sesion caida por tiempo de sesión extendido, auto login
        /// <summary>
        /// Stays null until Set_Appserver runs. A call made before then raises
        /// NullReferenceException, which the catch-all blocks turn into a COMException.
        /// </summary>
        ServiceReference.IKNmRdeasWCF com = null;
        /// <summary>
        /// Last input given to ProgramLogin, which InicializaServer replays to log in again after a
        /// reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login. They are kept only so InicializaServer can
        /// check and report the result.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Fixed user-facing text that is appended to the exception type name when a timeout or
        /// lost connection is not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the saved login.
        /// ProgramLogin returns 1 both when the service returns 1 and when its own call fails to
        /// connect, so a failed reconnect surfaces here as a COMException holding the error text.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_servidor, this.g_puerto);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }
        #endregion

        public KNmRdeas()
        {
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            this.g_servidor = pStServidor;
            this.g_puerto = pStPuerto;
            // Any earlier channel in com is replaced by the new one.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmRdeasWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends a delta to the service. A CommunicationException or a timeout triggers one
        /// reconnect and retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object lObj;

            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                lObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out  ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives a Null variant
                // instead of an empty reference.
                if ((lObj == null))
                    return System.DBNull.Value;
                else
                    return lObj;
            }
            catch (FaultException ex)
            {
                // This catch must stay ahead of CommunicationException. FaultException derives
                // from it, so a reordering would make service-side faults trigger a reconnect and
                // a repeated update.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if ((lObj == null))
                    return System.DBNull.Value;
                else
                    return lObj;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                lObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if ((lObj == null))
                    return System.DBNull.Value;
                else
                    return lObj;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Reshapes Params into the object[] the contract takes, then fetches records. A lost
        /// connection or a timeout gets one reconnect and retry.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] lobj_Filtro;
            object lobj_Out;

            #region Manejo de sesion caida por tiempo de sesión extendido, auto login

            if ((CommandText == null))
                CommandText = "";
            // A DBNull parameter becomes an empty string, so it is sent as a one-element array
            // holding "".
            if ((Params is System.DBNull))
                Params = "";

            // An array is sent as is. Any other single value is wrapped, so Params = 5 is sent as
            // {5}.
            if (((Params) is object[]) && !(Params is System.DBNull))
                lobj_Filtro = (object[])Params;
            else
            {
                lobj_Filtro = new object[1];
                lobj_Filtro[0] = Params;
            }
            try
            {
                lobj_Out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj_Filtro, ref OwnerData);
                // After the call, the caller's Params comes back as an empty string.
                Params = "";
                return lobj_Out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                lobj_Out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj_Filtro, ref OwnerData);
                Params = "";
                return lobj_Out;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                lobj_Out = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj_Filtro, ref OwnerData);
                Params = "";
                return lobj_Out;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Data must be DBNull, null or an object[]. The cast runs before the try, so any other
        /// type raises InvalidCastException directly, without a COMException wrapper.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lobj_Filtro;


            if (!(Data is System.DBNull))
                lobj_Filtro = (object[])Data;
            else
            {
                lobj_Filtro = new object[1];
                lobj_Filtro[0] = "";
            }
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                return com.AS_DataRequest(ProviderName, lobj_Filtro);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here. A timeout is reported with the
                // inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lobj_Filtro);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Follows the same pattern: one reconnect and retry for a CommunicationException, and no
        /// retry for a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName +Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Reconnects and retries once only on a CommunicationException. A timeout becomes a
        /// COMException with the inactivity message.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            #endregion
        }

        /// <summary>
        /// Uses the same retry rule as AS_GetParams. OwnerData travels by ref to the service and
        /// back.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            #endregion
        }
        /// <summary>
        /// Never retries. A lost connection is reported with the channel's own message, and a
        /// timeout with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Logs in through the service and returns its result code. Connection and timeout failures
        /// come back as code 1 with the error text instead of an exception, which is what
        /// InicializaServer relies on.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] lv_filtro;
            object[] lv_salida;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                // The input is saved before the call, so a later reconnect replays it even if this
                // login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the final catch
                // reports with its message only.
                lv_filtro = ((object[])(p_data_in));
                int wProgramLogin = com.ProgramLogin(lv_filtro, out lv_salida, out p_txtError);
                p_data_out = lv_salida;
                return wProgramLogin;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The out value becomes the integer 0, not an array, and 1 is the failure code.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Passes an object[] to the service and returns its result code and output array. A DBNull
        /// input is sent as the one-element array {""}.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lobj_DataIn;
            object[] lobj_Salida;

            if ((pDataIN is System.DBNull))
            {
                lobj_DataIn = new object[1];
                lobj_DataIn[0] = "";
            }
            else
                lobj_DataIn = (object[])pDataIN;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                int wGeneric = com.Generic(lobj_DataIn, out lobj_Salida);
                pDataOUT = lobj_Salida;
                return wGeneric;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Neither a lost connection nor a timeout is retried. Both become the inactivity
                // message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            #endregion
        }
        /// <summary>
        /// Returns the service's date and time. On failure the type name and text are separated by
        /// two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Forwards the code to the service without retrying. Connection and timeout failures are
        /// reported with the inactivity message.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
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
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// The program argument must be an object[]. A cast failure inside the try is reported by
        /// the catch-all as a COMException. The service's output array is returned through
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] lobj_Programa;
            object[] lobj_Salida;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                lobj_Programa = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(lobj_Programa, pStParams, pStTipUsua, pStCodUsua, out lobj_Salida);
                pDataOUT = lobj_Salida;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// Returns the service's integer result for an object[] input and never retries.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            object[] lobj_DataIn;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                lobj_DataIn = (object[])pDataIN;
                return com.GenerarRMT(lobj_DataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

            #endregion
        }
        /// <summary>
        /// Sends the object[] input to the service. Connection and timeout failures become the
        /// inactivity message.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            object[] lobj_DataIn;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                lobj_DataIn = (object[])pDataIN;
                com.AsignaEmpresa(lobj_DataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

            #endregion
        }
        /// <summary>
        /// Returns the service's result code, output array and error text. A lost connection or a
        /// timeout gets one reconnect and retry with the same input.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] lobj_DataIn;
            object[] lobj_Salida;
            #region Manejo de sesion caida por tiempo de sesión extendido, auto login
            try
            {
                lobj_DataIn = (object[])pDataIN;
                int wEjecutarSQL = com.EjecutarSQL(lobj_DataIn, out lobj_Salida, out pStError);
                pDataOUT = lobj_Salida;
                return wEjecutarSQL;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A reconnect that fails throws from InicializaServer, so the retry below never
                // runs.
                InicializaServer();
                lobj_DataIn = (object[])pDataIN;
                int wEjecutarSQL = com.EjecutarSQL(lobj_DataIn, out lobj_Salida, out pStError);
                pDataOUT = lobj_Salida;
                return wEjecutarSQL;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                lobj_DataIn = (object[])pDataIN;
                int wEjecutarSQL = com.EjecutarSQL(lobj_DataIn, out lobj_Salida, out pStError);
                pDataOUT = lobj_Salida;
                return wEjecutarSQL;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// Releases the channel if one was ever created. Calling this more than once is harmless in
        /// the null case only.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted WCF channel throws if closed, so it is aborted instead. A channel in a
                // good state is closed gracefully.
                if (((IClientChannel)(this.com)).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)(this.com)).Abort();
                }
                else
                {
                    ((IClientChannel)(this.com)).Close();
                }
            }
        }
    }
}
