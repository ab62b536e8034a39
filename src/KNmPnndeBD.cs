/*
 * Exposes a session-based WCF application-server contract to COM clients. Each COM call is
 * forwarded to the channel held in com, after COM-style arguments such as DBNull and untyped
 * arrays are turned into the object[] shapes the contract expects. Set_Appserver and then
 * ProgramLogin must be called first, because they record the endpoint and the login data that
 * InicializaServer later replays to rebuild the channel and log in again. Exceptions from the
 * first service call in each method come out as COMException, except in ProgramLogin, which
 * reports communication and timeout errors through its outputs and returns 0. Dispose closes or
 * aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPnndeBD.ServiceReference;
using KactusDiscovery;


namespace KNmPnndeBD
{
    /// <summary>
    /// COM-visible interface with a fixed Guid. Registered COM clients bind to this identity and,
    /// for dual interfaces, to the member order, so changing either breaks existing clients.
    /// </summary>
    [Guid("BB527909-F2DF-443A-B762-443EA28AC006"), ComVisible(true)]
    public interface IKNmPnnde
    {
        void Set_Appserver(string server, string service);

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
    /// AutoDual builds a class interface from the public members, and the ProgId lets late-bound
    /// clients create the object by name. Both depend on the fixed Guid staying the same.
    /// </summary>
    [Guid("B0560CD4-F3BD-40FB-A305-D3EEC213709E"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KNmPnndeBD.KNmPnnde")]
    public class KNmPnnde : IKNmPnnde, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Sessionful channel to the service, cast to IClientChannel for Abort and Close. The
        /// contract requires a session, so replacing this channel starts a new session, which is
        /// why InicializaServer logs in again straight after.
        /// </summary>
        IAppServerService com;

        /// <summary>
        /// g_data_in keeps the last login input so that InicializaServer can replay it. g_data_out
        /// and g_Txterror only receive the outputs of that replay.
        /// </summary>
        object g_data_in = null, g_data_out = null;
        string g_Txterror = null;

        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        string g_server;
        string g_service;

        /// <summary>
        /// Fixed text appended to the exception type name when a communication or timeout error is
        /// reported to the COM caller.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPnnde()
        { }

        /// <summary>
        /// Rebuilds the channel to the same endpoint and logs in with the stored data. The retry
        /// paths rely on this, so it needs an earlier Set_Appserver and ProgramLogin to have filled
        /// the fields.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_server, g_service);

            // Only a result of 1 counts as a failed login here. ProgramLogin's communication and
            // timeout paths return 0, so such a failure does not throw, and the caller's retry
            // goes ahead on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) { throw new COMException(g_Txterror); }
        }

        #region Implemented Methods

        public void Set_Appserver(string server, string service)
        {
            // Stored before the channel is built so that InicializaServer can recreate the same
            // endpoint later.
            g_server = server;
            g_service = service;

            // Each call replaces the channel. The previous channel held in com is aborted, since it
            // may be faulted.
            var serviceWrapper = new ServiceWrapper<IAppServerService>(server, service);
            if (com != null) (com as IClientChannel).Abort();
            com = serviceWrapper.Channel;
        }

        #endregion

        #region Midas.IAppServer

        /// <summary>
        /// Sends a delta to the service. A CommunicationException rebuilds the channel and sends
        /// once more. A timeout rebuilds the channel but reports the error instead of resending.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                //Es obligatorio esta condicional porque VB6 no maneja null
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (FaultException e)
            {
                // Service faults pass on only their message, without the type name used in the
                // other handlers.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // An exception from this repeated call is not caught by the sibling handlers, so
                // it reaches the COM caller as thrown, not wrapped in COMException.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                //Es obligatorio esta condicional porque VB6 no maneja null
                if (result == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta before the reply was lost, so it is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises COM inputs before the call: a null CommandText becomes an empty string, and
        /// Params is always sent as object[]. Because reading records does not change data, both
        /// communication and timeout errors rebuild the channel and repeat the call once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params becomes "" and is then wrapped below, so the service receives the
            // one-element array {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] prm;
            // An array is passed through unchanged. Any other value is wrapped, so Params = 5 is
            // sent as {5}.
            if (Params is object[])
            {
                prm = (object[])Params;
            }
            else
            {
                prm = new object[1];
                prm[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prm, ref OwnerData);
                // Params is handed back as an empty string, so any values the service writes into
                // prm are not returned to the caller.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prm, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here rebuilds the channel and repeats the
                // read.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prm, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as {""}. Any other Data must already be an object[], and because
        /// the cast sits before the try, a wrong type escapes as InvalidCastException rather than
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] prm;
            if (!(Data is System.DBNull))
            {
                prm = (object[])Data;
            }
            else
            {
                prm = new object[1];
                prm[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, prm);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // One repeat on a fresh channel after a communication error. Timeouts are reported
                // without a retry.
                return com.AS_DataRequest(ProviderName, prm);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the shared pattern: a service fault passes on its message, a communication error
        /// rebuilds the channel and repeats once, and a timeout is reported with the fixed text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same retry and reporting pattern as AS_GetProviderNames, with OwnerData passed by
        /// reference both times.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern again. Row is forwarded as given, without the DBNull handling used for Data
        /// and Params.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No handler rebuilds the channel here. A communication error is reported with only its
        /// own message, and Params and OwnerData come back as the service set them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region Procedures called from Client

        /// <summary>
        /// The login input is stored before the cast so that InicializaServer can replay it. Each
        /// replay calls this method again and stores the same value.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] data_in = (object[])p_data_in;

                object[] data_out;

                // Whatever the service returns is passed straight through; this method does not
                // interpret the result or the error text.
                int result = com.ProgramLogin(data_in, out data_out, out p_txtError);

                p_data_out = data_out;

                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // C# requires the out parameters to be set before returning, so a boxed 0 stands
                // in for the output array, and the exception message becomes the error text.
                p_data_out = 0;
                p_txtError = e.Message;

                return (0);
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return (0);
            }
            catch (Exception e)
            {
                // Unlike the other methods, the general handler here passes on only the message,
                // without the exception type name.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as {""}, and any other input must be an object[]. None of the
        /// handlers rebuilds the channel, so communication errors go straight to the caller with
        /// the fixed text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] prm;
            if (pDataIN is System.DBNull)
            {
                prm = new object[1];
                prm[0] = "";
            }
            else
            {
                prm = (object[])pDataIN;
            }

            try
            {
                object[] data_out;

                int result = com.Generic(prm, out data_out);

                pDataOUT = data_out;

                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and the fixed text are separated by two spaces.
                // Callers matching on message text see both formats.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array must be an object[]. Here the cast is inside the try, so a wrong type
        /// is reported as a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] data_out;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out data_out);

                pDataOUT = data_out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged, and does not retry after communication
        /// or timeout errors.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                return com.GenerarRMT(data_in);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The input must be an object[]. The call has no result, so success shows only as the
        /// absence of an exception.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] prm = (object[])pDataIN;

                com.AsignaEmpresa(prm);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Runs a statement on the service. A communication error rebuilds the channel and runs it
        /// once more, while a timeout does not resend, as explained below.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pIN = (object[])pDataIN;
                object[] pOUT;

                int result = com.EjecutarSQL(pIN, out pOUT, out pStError);

                pDataOUT = pOUT;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Locals declared inside the try block are not in scope in the catch, so the input
                // is cast again for the repeated call.
                object[] pIN = (object[])pDataIN;
                object[] pOUT;
                int result = com.EjecutarSQL(pIN, out pOUT, out pStError);
                pDataOUT = pOUT;

                return result;
            }
            catch (TimeoutException e)
            {
                // The statement may have run on the server before the reply was lost, so it is not run again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region Auxiliares

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead. After
        /// this the object holds a closed channel, and Set_Appserver is needed before it can be
        /// used again.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if ((com as IClientChannel).State == CommunicationState.Faulted)
                    (com as IClientChannel).Abort();
                else (com as IClientChannel).Close();
            }
        }

        #endregion
    }
}
