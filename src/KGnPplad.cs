/*
 * Exposes a remote service to COM clients. Each public method turns its variant arguments into
 * object arrays, forwards them over the WCF channel held in com, and turns service exceptions into
 * COMException. Set_Appserver must run first to build the channel, and ProgramLogin records the
 * login request. On a lost connection or timeout some methods call InicializaServer, which
 * rebuilds the channel from the saved server and port and replays the saved login; a few then
 * retry their call once, while others only rethrow. The class also serves as a Midas.IAppServer,
 * whose AS_ methods send provider requests over the same channel.
 */
using KGnPpladBD.ServiceReference;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;


namespace KGnPpladBD
{
    [System.Runtime.InteropServices.ProgId("KGnPpladBD.KGnPplad")]

    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("21C02F42-295B-4191-B1AC-3A41F84ADF63")]

    public class KGnPplad : IKGnPplad, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy shared by every method. Until Set_Appserver runs it is null, and any call
        /// through it raises a NullReferenceException, which the general handlers wrap in a
        /// COMException.
        /// </summary>
        private KGnPpladBD.ServiceReference.IKGnPpladWCF com;

        /// <summary>
        /// Spanish text saying the idle time was exceeded and the user must log in again. It is
        /// appended to the exception type name when a connection or timeout failure occurs.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region "Metodos para el Softcontrol"
        /// <summary>
        /// On CommunicationException or TimeoutException the channel is rebuilt and login is replayed,
        /// but the delta is not resent, as the server may have applied it; the caller gets a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object lobj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a Null
                // variant rather than an empty one.
                return lobj == null ? DBNull.Value : lobj;
            }
            catch (FaultException fex)
            {
                // Service faults pass on only their message; the other handlers prefix the
                // exception type name.
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Adapts its arguments to the service, which takes Params as object[]. A null CommandText
        /// becomes empty, a DBNull Params becomes "", and any non-array Params is wrapped in a
        /// one-element array. For example, Params = 7 is sent as {7}, DBNull as {""}, and {a, b} as
        /// it stands.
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

            object[] lObjArr;

            if (Params is object[] & !(Params is DBNull))
            {
                lObjArr = (object[])Params;
            }
            else
            {
                lObjArr = new object[1];
                lObjArr[0] = Params;
            }

            try
            {
                object lobj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjArr, ref OwnerData);
                // The caller always gets Params back as an empty string; values the service writes
                // into lObjArr are not copied out.
                Params = "";
                return lobj;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Unlike AS_ApplyUpdates, this read is sent once more after the channel is rebuilt
                // and the login replayed. If the retry throws, the sibling handlers do not catch
                // it, so it leaves the method as the raw exception rather than a COMException.
                InicializaServer();
                object lobj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjArr, ref OwnerData);
                Params = "";
                return lobj;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object lobj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjArr, ref OwnerData);
                Params = "";
                return lobj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or object[]; DBNull becomes a one-element array holding "". The cast
        /// runs before the try block, so a Data of any other type leaves as an InvalidCastException
        /// rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lvarData;

            if (!(Data is DBNull))
            {
                lvarData = (object[])Data;
            }
            else
            {
                lvarData = new object[1];
                lvarData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lvarData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection leads to a reconnect and one retry here. A timeout is
                // reported at once, without rebuilding the channel.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lvarData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                // As in AS_DataRequest, a failure of this retry propagates unwrapped.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so whatever the service sets in it reaches the COM
                // caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Never reconnects. A lost connection is reported with the exception's own message only,
        /// without the type name or the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Server and port from the last Set_Appserver, read again by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        /// <summary>
        /// g_data_in is the login request saved by ProgramLogin. g_data_out and g_Txterror receive
        /// the result and error text of the replayed login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved request, so the new channel has a
        /// login before a caller retries. It throws a COMException with the login error text when
        /// the replay fails, and any COMException from ProgramLogin itself also passes through. If
        /// ProgramLogin was never called, g_data_in is null and a null request is replayed.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin returns 1 for a failed login here, and on a second connection failure 0
            // with the integer 0 as its data; either raises its error text.
            if (ProgramLogin(g_data_in,out g_data_out, out g_Txterror)==1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the arguments so a later reconnect can rebuild the channel; the previous channel
        /// is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Abort drops the old channel at once and, unlike Close, does not throw when that
            // channel is faulted.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();

            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The new channel has no login yet; InicializaServer follows this call with
            // ProgramLogin.
            com = new ServiceWrapper<IKGnPpladWCF>(pStServidor, pStPuerto).Channel;


        }

        /// <summary>
        /// Unlike the other methods, a lost connection or timeout does not throw here. The method
        /// returns 0, sets p_data_out to the boxed integer 0 and puts the exception message in
        /// p_txtError. InicializaServer tells this case apart from a normal reply by checking for
        /// an int. On success p_data_out holds the service's object[].
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] lvarData;

            try
            {
                // Saved before the cast, so even a request that fails the cast becomes the one
                // replayed on reconnect. A non-array p_data_in fails the cast and is reported as a
                // COMException carrying only the message.
                g_data_in = p_data_in;
                lvarData = (object[])p_data_in;
                object[] lvarDataOut;
                int lintResult = com.ProgramLogin(lvarData, out lvarDataOut, out p_txtError);
                p_data_out = lvarDataOut;
                return lintResult;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as a one-element array holding "". Any other value must be object[];
        /// because the cast sits outside the try, a wrong type escapes as an InvalidCastException.
        /// Connection failures are never retried here.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lvarData;

            if (pDataIN is DBNull)
            {
                lvarData = new object[1];
                lvarData[0] = "";
            }
            else
            {
                lvarData = (object[])pDataIN;
            }

            try
            {
                object[] lvarDataOUT;
                int lintResult = com.Generic(lvarData, out lvarDataOUT);
                pDataOUT = lvarDataOUT;
                return lintResult;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the four after it follow one pattern: there is no reconnect, and
        /// connection or timeout failures are reported as the type name, two spaces, and the
        /// inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument reaches the caller as a
                // COMException.
                object[] lvarArray = (object[])pArrPrograma;
                object[] lvarDataOUT;
                com.BuscarPathProgramaArreglo(lvarArray, pStParams, pStTipUsua, pStCodUsua, out lvarDataOUT);
                pDataOUT = lvarDataOUT;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] lvarArray = (object[])pDataIN;
                return com.GenerarRMT(lvarArray);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] lvarArray = (object[])pDataIN;
                com.AsignaEmpresa(lvarArray);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be object[]; on a lost connection or timeout the login is replayed, but the
        /// SQL is not sent once more, as the server may have run it; the caller gets a COMException.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] lvarData = (object[])pDataIN;
                object[] lvarDataRet;
                int lintResult = com.EjecutarSQL(lvarData, out lvarDataRet, out pStError);
                pDataOUT = lvarDataRet;
                return lintResult;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // If the replayed login fails, the COMException from InicializaServer, carrying
                // the login error, replaces this one.
                InicializaServer();
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because calling Close on it would throw; otherwise Close
        /// shuts it down in order. com is not cleared, so a call made after Dispose goes to the
        /// closed channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
        }

    }

    
}
