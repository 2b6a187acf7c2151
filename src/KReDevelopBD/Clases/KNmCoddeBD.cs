/*
 * Exposes a WCF service to COM callers. The IAppServer and IKNmCodde data methods forward their
 * arguments over the channel held in com and mostly turn failures into COMException. Set_Appserver
 * must run first, because it builds the channel and remembers its address and service.
 * ProgramLogin stores its input so that InicializaServer can rebuild the channel and log in again.
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and retry once after a communication
 * error or a timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest retry
 * once only after a communication error.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;

namespace KNmCoddeBD
{
    [Guid("CC19493A-5BE8-4D49-9544-419EAFF51D04"), ProgId("KNmCoddeBD.KNmCodde")]
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmCodde : IKNmCodde, IAppServer, IDisposable
    {
        /// <summary>
        /// Text placed after the exception's type name when a timeout is not retried, and when a
        /// communication error hits an IKNmCodde method that does not reconnect. In Spanish, it
        /// says the inactivity time was exceeded and asks the user to sign in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// WCF channel that every forwarding call goes through. It is null until Set_Appserver runs
        /// and is replaced each time InicializaServer reconnects; Dispose acts on whichever channel
        /// it holds last.
        /// </summary>
        private ServiceReference.IKNmCoddeWCF com; 
        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can replay the same login on a
        /// fresh channel. It is stored before the service call, so even a failed login replaces it.
        /// </summary>
        private object g_data_in; 
        /// <summary>
        /// Receives the outputs of a replayed login. Of these fields only g_Txterror is read, as
        /// the message of the COMException thrown when the replay returns 1.
        /// </summary>
        private object g_data_out; 
        private string g_Txterror; 
        /// <summary>
        /// Address and service name from the last Set_Appserver call, reused by InicializaServer to
        /// build a replacement channel.
        /// </summary>
        private string g_direccion; 
        private string g_servicio;

        /// <summary>
        /// Builds no channel. If Set_Appserver has not been called, com is null and each call that
        /// reaches it fails with a NullReferenceException, which the general catch reports as a
        /// COMException.
        /// </summary>
        public KNmCodde()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the stored address and service, then replays the stored login.
        /// Only a result of 1 throws. ProgramLogin returns 0 when its own call hits a communication
        /// error or a timeout, so in that case control returns normally and the caller's retry runs
        /// on the new channel. Both Set_Appserver and ProgramLogin must have run earlier to fill
        /// the stored fields.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_direccion, this.g_servicio); 
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new COMException(g_Txterror); 
        }
        #region IAppServer Members
        /// <summary>
        /// Sends a Midas delta to the service and returns its result. A null result is handed back
        /// as DBNull.Value, so a COM caller receives a null variant instead of an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
              object RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              if (RetVal == null)
                return DBNull.Value;
              else
                return RetVal;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause has to stay
                // above that one. As a result, a fault raised by the service is reported without
                // reconnecting.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnects and retries once. An exception from InicializaServer or from the
                // retry leaves the method unwrapped, because sibling catch clauses do not cover
                // code inside a catch block.
                InicializaServer();
                object RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (RetVal == null)
                    return DBNull.Value;
                else
                    return RetVal;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object RetVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (RetVal == null)
                    return DBNull.Value;
                else
                    return RetVal;
            }
            catch (Exception ex)
            {
                // The full type name is written directly in front of the message, with no
                // separator.
                throw new COMException(ex.GetType().FullName+ ex.Message);
            }
        }
        /// <summary>
        /// Normalises COM values before the call. A null CommandText becomes an empty string, a
        /// DBNull Params becomes "", and any value that is not already an object array is wrapped
        /// in a one-element array. For example, Params = DBNull ends up as Param = {""}, and Params
        /// = 5 ends up as Param = {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull) Params = "";
            object[] Param;
            if (Params is object[] && !(Params is DBNull))
                Param = (object[])Params;
            else
                Param = new object[] { Params };
            try
            {                
                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                // The caller's Params comes back as an empty string; whatever the service writes
                // into Param is not copied back.
                Params = "";
                return RetVal;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = "";
                return RetVal;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object RetVal = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Param, ref OwnerData);
                Params = "";
                return RetVal;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ex.Message);
            }
        }
        /// <summary>
        /// A DBNull Data is sent as the one-element array {""}, and null passes through as a null
        /// array. Any other value is cast to object[] before the try, so a non-array value escapes
        /// as an InvalidCastException rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datos;
            if (!(Data is DBNull))
                Datos = (object[])Data;
            else
                Datos = new object[] { "" };
            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (TimeoutException ex)
            {
                // In this method a timeout is reported with the inactivity text instead of being
                // retried; only a communication error leads to a reconnect.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Like AS_GetParams and AS_RowRequest below, this method reconnects and retries once only
        /// on a CommunicationException.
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
            catch (CommunicationException ex)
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
            catch (CommunicationException ex)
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
            catch (CommunicationException ex)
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
        /// Forwards Params and OwnerData untouched, without the DBNull handling of AS_GetRecords.
        /// It never reconnects: a communication error is reported with the exception's own message.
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

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Stores the address and service for later reconnects, then builds a new channel through
        /// KactusDiscovery.ServiceWrapper, overwriting any channel held before. It must run before
        /// ProgramLogin or any data call.
        /// </summary>
        public void Set_Appserver(string direccion, string servicio)
        {
            g_direccion = direccion;
            g_servicio = servicio;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmCoddeWCF>(direccion, servicio).Channel;

        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// A faulted WCF channel is aborted because calling Close on it throws; a channel in any
        /// other state is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion

        #region IKNmCodde Members


        /// <summary>
        /// Saves the input for later replays, then logs in over the current channel. The input must
        /// be an object array; anything else fails the cast and comes back as a COMException. The
        /// service's result code is passed through unchanged, and InicializaServer treats a result
        /// of 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in; 
                object[] p_data_out2;
                int intResult = com.ProgramLogin((object[])p_data_in, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A communication error or a timeout raises no exception here. The method returns
                // 0, puts the integer 0 in p_data_out and the exception text in p_txtError, and
                // does not reconnect.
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
        /// A DBNull input is sent as {""}, and any other value is cast to object[] before the try.
        /// No reconnect is attempted: both connection errors and timeouts become COMExceptions
        /// carrying the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] Parametros;
            if (pDataIN is DBNull)
                Parametros = new object[] { "" };
            else
                Parametros = (object[])pDataIN;
            try
            {
                object[] pDataOUT2;
                int intResult = com.Generic(Parametros, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return intResult;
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
        /// BuscarFechaServidor through AsignaEmpresa share one pattern. None of them reconnects,
        /// and each COMException other than the FaultException one puts two spaces between the type
        /// name and the text.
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
        /// The program array is cast inside the try, so a non-null, non-array argument surfaces as
        /// a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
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
        /// Like AS_ApplyUpdates, reconnects and retries once on both communication errors and
        /// timeouts, repeating the object[] cast on the original input. The result code and the
        /// error text come straight from the service.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUT2;
            int intResult;
            try
            {
                intResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return intResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                intResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return intResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                intResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return intResult;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion
    }

}
