/*
 * Exposes to COM clients a Midas.IAppServer provider plus login and utility calls, each forwarded
 * to a WCF channel held in com. Set_Appserver must run first to create the channel and remember
 * server and port, and ProgramLogin should follow, since it stores the login input that
 * InicializaServer replays. Service faults and other errors are rethrown as COMException. On a
 * lost connection or a timeout, some methods rebuild the channel, log in again and retry once,
 * while others report the inactivity message instead. Dispose closes the channel, or aborts it
 * when faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmRappaBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4D9BE925-5E78-4F0F-B14E-1BE45BB574F4")]
    [ProgId("KNmRappaBD.KNmRappa")]
    public class KNmRappa : IKNmRappa, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Remote service channel; null until Set_Appserver runs, and replaced by each later
        /// Set_Appserver call or reconnect.
        /// </summary>
        private ServiceReference.IKNmRappaWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer when a new session is
        /// needed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the outputs of a replayed login; g_Txterror becomes the COMException text if
        /// that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Inactivity-timeout text sent to the COM client, asking the user to log in again; several
        /// handlers append it after the exception type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmRappa()
        {
        }

        /// <summary>
        /// Forwards a Midas delta. On a connection error or timeout it reconnects through
        /// InicializaServer and repeats the call once, and an exception from that repeat leaves the
        /// method without conversion.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // first or service faults would trigger a reconnect and retry.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuild the channel and log in again with the stored input before repeating the
                // same call with the same arguments.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            }
            catch (Exception ex)
            {
                // Any other error keeps its type name, placed directly before the message with no
                // separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            // A null result becomes DBNull.Value, so the COM caller receives a Null variant rather
            // than Empty.
            if (resultado == null)
            {
                return DBNull.Value;
            }
            return resultado;
        }

        /// <summary>
        /// Normalizes COM arguments to what the service contract needs: CommandText is never null
        /// and Params is always an object array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            // A DBNull Params has already become an empty string, so the service gets {""}; a
            // scalar such as 5 becomes {5}, and an existing array is passed as is.
            object[] parametros;
            if (Params is object[])
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }

            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

            // Params is cleared after the call, so parameter values returned in parametros are not
            // passed back to the caller.
            Params = "";
            return resultado;
        }

        /// <summary>
        /// Data must be DBNull or an object array; the cast runs outside the try, so another type
        /// raises InvalidCastException rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            if (!(Data is DBNull))
            {
                datos = (object[])Data;
            }
            else
            {
                // A COM Null is sent as a one-element array holding an empty string.
                datos = new object[1];
                datos[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout here is not retried but
                // reported with the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_DataRequest: on a connection error it reconnects and retries
        /// once, and on a timeout it reports the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so the value the service sets reaches the COM caller,
        /// including on the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request with the AS_DataRequest error pattern: on a connection error it
        /// retries once, and on a timeout it reports the inactivity message.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No reconnect here. A connection error is rethrown with its own message and a timeout
        /// with the inactivity message, and the channel is left as it was.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel and keeps p_data_in in g_data_in so InicializaServer can
        /// repeat the login later; the input must be an object array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a failed login replaces the data used for
                // reconnects.
                g_data_in = p_data_in;
                object[] datosSalida;
                int resultado = com.ProgramLogin((object[])p_data_in, out datosSalida, out p_txtError);
                p_data_out = datosSalida;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection errors and timeouts do not throw. The method returns 0, sets
                // p_data_out to 0 and puts the exception text in p_txtError; InicializaServer does
                // not treat this as failure because it only checks for 1.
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
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request without any reconnect; both connection errors and timeouts
        /// report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datosEntrada;
            // A COM Null becomes {""}; any other value must be an object array, and the cast runs
            // before the try.
            if (pDataIN is DBNull)
            {
                datosEntrada = new object[1];
                datosEntrada[0] = "";
            }
            else
            {
                datosEntrada = (object[])pDataIN;
            }

            try
            {
                object[] datosSalida;
                int resultado = com.Generic(datosEntrada, out datosSalida);
                pDataOUT = datosSalida;
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time. Errors are never retried and use a double-space
        /// separator between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as BuscarFechaServidor, with no return value.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array; the array the service returns is handed back as
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] datosSalida;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out datosSalida);
                pDataOUT = datosSalida;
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

        /// <summary>
        /// Returns the service's integer result unchanged; pDataIN must be an object array.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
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

        /// <summary>
        /// pDataIN must be an object array; nothing is returned, and errors follow the
        /// BuscarFechaServidor pattern.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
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

        /// <summary>
        /// Uses the same single reconnect-and-retry as AS_ApplyUpdates for connection errors and
        /// timeouts; pStError comes from whichever call succeeds.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] datosSalida;
            int resultado;
            try
            {
                resultado = com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.EjecutarSQL((object[])pDataIN, out datosSalida, out pStError);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

            // Reached only after the first or the retried call succeeded, so datosSalida is always
            // assigned here.
            pDataOUT = datosSalida;
            return resultado;
        }

        /// <summary>
        /// Vuelve a crear el canal y a iniciar la sesión con los últimos datos usados
        /// </summary>
        private void InicializaServer()
        {
            // The channel must be rebuilt first because ProgramLogin runs on whatever channel com
            // holds at that moment.
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A login result of 1 stops the recovery. Any other result, including the 0 that
                // ProgramLogin returns on a connection failure, lets the caller go on to its
                // retry.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Records server and port for later reconnects and replaces com with the Channel of a new
        /// KactusDiscovery.ServiceWrapper built from them.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmRappaWCF>(servidor, puerto).Channel;
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws; otherwise it
        /// is closed normally. Dispose does nothing if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // WCF client channels also implement IClientChannel, which exposes State, Abort
                // and Close.
                IClientChannel canal = (IClientChannel)com;
                if (canal.State == CommunicationState.Faulted)
                {
                    canal.Abort();
                    return;
                }
                canal.Close();
            }
        }
    }
}
