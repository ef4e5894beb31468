/*
 * Exposes a COM object that forwards calls from a COM client to a session-based WCF service and
 * turns replies and failures into shapes COM can take. Set_Appserver must run first, because it
 * builds the channel that the service methods use, and ProgramLogin then keeps its login data.
 * When some calls lose their connection, InicializaServer replays both steps with the stored
 * values on a fresh channel, and the call is retried once. Loose object parameters become object
 * arrays for the service, and WCF failures are rethrown as COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KGnUplogBD
{	
	/// <summary>
	/// COM clients see these members with loose object parameters, while the service contract takes
	/// object arrays. The class below does that conversion for each member.
	/// </summary>
	[ComVisible(true)]
	[Guid("C16E1959-6F91-4503-8056-CD1992160AA5")]
	public interface IKGnUplog
	{
		void Set_Appserver(string valueA, string valueB);
		/// <summary>
		/// InicializaServer treats a return of 1 as a failed login and throws the error text. A
		/// return of 0 with an error text also comes from this class itself when the connection
		/// fails or times out.
		/// </summary>
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
	
	
	
	/// <summary>
	/// AutoDual exposes the public methods of the class itself to COM, including the app-server
	/// members that IKGnUplog does not declare.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ProgId("KGnUplogBD.KGnUplog")]
	[Guid("18E52619-B7E5-4C2B-A54E-B409F1ABDD3D")]
	[ComVisible(true)]
    public class KGnUplog : IKGnUplog, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This channel is replaced, and the old one aborted, whenever Set_Appserver runs, including
        /// during reconnects from InicializaServer. Dispose closes only the current one.
        /// </summary>
        private ServiceReference.IKGnUplogWCF com;
        /// <summary>
        /// Appended to the exception type name when a call times out or, in the later methods, when
        /// the connection fails. The AS_ methods add it with no separator, giving
        /// "System.TimeoutException" directly followed by this text, while the later methods put
        /// two spaces between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can repeat the login.
        /// g_data_out and g_Txterror only receive the results of that repeated login.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// g_valueA and g_valueB keep the last Set_Appserver arguments, which are reused to rebuild
        /// the channel.
        /// </summary>
        private string g_Txterror, g_valueA, g_valueB;
        #region "Funciones para la conexion al servidor"
        /// <summary>
        /// Rebuilds the channel and logs in again with the stored values. The order matters: the
        /// login needs the new channel. A login that itself hits a communication failure or timeout
        /// returns 0, so no exception is raised here, and the caller's retry runs on the new
        /// channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call aborts the old channel and builds a new one. com is null until this method
            // runs, so every service method needs it first.
            if (com != null) { ((IClientChannel)com).Abort(); }
            var wrapper = new ServiceWrapper<ServiceReference.IKGnUplogWCF>(valueA, valueB);
            com = wrapper.Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object AS_ApplyUpdates_Resp;
            try
            {
                AS_ApplyUpdates_Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // Under COM interop a null reference is marshalled as an empty variant and
                // DBNull.Value as a null variant, so a missing reply reaches the caller as a
                // database null.
                return AS_ApplyUpdates_Resp == null ? DBNull.Value : AS_ApplyUpdates_Resp;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                // Only lost connections get one reconnect and retry. A second failure inside this
                // catch is not caught here and reaches the COM caller as a raw WCF exception.
                InicializaServer();
                AS_ApplyUpdates_Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return AS_ApplyUpdates_Resp == null ? DBNull.Value : AS_ApplyUpdates_Resp;
            }
            catch (TimeoutException ex)
            {
                // The server may already have applied the delta, so a timeout is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service gets an empty string instead of null. A DBNull Params also becomes "",
            // so it is sent as a one-element array.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] v;
            // For example, an object[] {1, 2} is passed as it is, while a single value 5 is
            // wrapped as {5}. The DBNull test is always false once the array test has passed.
            if (Params is Object[] && !(Params is DBNull))
            {
                v = (object[])Params;
            }
            else
            {
                v = new object[1];
                v[0] = Params;
            }
            object AS_GetRecords_Resp;
            try
            {
                AS_GetRecords_Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v, ref OwnerData);
                // After the call the caller's Params is reset to "". Whatever the service wrote
                // back into v is not returned to the caller.
                Params = "";
                return AS_GetRecords_Resp;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                AS_GetRecords_Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v, ref OwnerData);
                Params = "";
                return AS_GetRecords_Resp;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and AS_DataRequest, a timeout here also reconnects and
                // retries once. A second failure propagates uncaught.
                InicializaServer();
                AS_GetRecords_Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref v, ref OwnerData);
                Params = "";
                return AS_GetRecords_Resp;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] v;
            // Any Data that is not DBNull must be an object array. The cast runs before the try,
            // so a failed cast is not converted by the catches below. DBNull is sent as {""}.
            if (!(Data is DBNull))
            {
                v = (object[])Data;
            }
            else
            {
                v = new object[1];
                v[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, v);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry uses the same v array that was built before the first attempt.
                return com.AS_DataRequest(ProviderName, v);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. It is reported with the
                // inactivity message, which asks the user to log in again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                // Only one reconnect and retry. A failure on the retry leaves this catch
                // unhandled.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                // The retry passes OwnerData as it stands after the failed call.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and retry as the other read calls.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ce)
            {
                // Communication failures are not retried here. They are reported with the WCF
                // message instead of the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer can replay this login even if this
                // attempt fails.
                g_data_in = p_data_in;
                object[] v = (Object[])p_data_in;

                // v serves as both input and output, so after the call it holds the array the
                // service returned, which is handed back to the caller.
                int respuesta = com.ProgramLogin(v, out v, out p_txtError);
                p_data_out = v;
                return respuesta;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or timeout does not throw. The caller gets 0, the boxed
                // integer 0 as output and the exception message as the error text.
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] v;
            // DBNull is sent as {""}. Any other value must be an object array, and a failed cast
            // here happens before the try.
            if (pDataIN is System.DBNull)
            {
                v = new object[1];
                v[0] = "";
            }
            else
            {
                v = (Object[])pDataIN;
            }
            try
            {
                int respuesta = com.Generic(v, out v);
                pDataOUT = v;
                return respuesta;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect is attempted. A lost connection is reported with the inactivity
                // text, so the user has to log in again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                // Two spaces separate the type name from the text, for example
                // "System.TimeoutException  " followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Lost connections and timeouts both end in the inactivity message. Nothing is
                // retried.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array input ends in the last catch as a
                // COMException that carries the type name. The same local then receives the
                // service's output array.
                object[] pArrPrograma1 = (Object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(pArrPrograma1, pStParams, pStTipUsua, pStCodUsua, out pArrPrograma1);
                pDataOUT = pArrPrograma1;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array pDataIN fails the cast inside the try and is reported as an
                // InvalidCastException through the last catch.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The cast and the error reporting work the same way as in GenerarRMT. No value
                // comes back.
                com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The local array doubles as the output, so pDataOUT receives the array returned
                // by the service.
                Object[] pDataIN2 = (Object[])pDataIN;
                int ejecutaSQL = com.EjecutarSQL(pDataIN2, out pDataIN2, out pStError);
                pDataOUT = pDataIN2;
                return ejecutaSQL;
            }
            catch (FaultException fc)
            {
                throw new System.Runtime.InteropServices.COMException(fc.Message);
            }
            catch (CommunicationException)
            {
                // The input is cast again from the untouched pDataIN, because the array from the
                // try block is out of scope here.
                InicializaServer();
                Object[] pDataIN2 = (Object[])pDataIN;
                int ejecutaSQL = com.EjecutarSQL(pDataIN2, out pDataIN2, out pStError);
                pDataOUT = pDataIN2;
                return ejecutaSQL;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the statement, so a timeout is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }
        #region "Para dar de baja un objeto creado"

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, so it is aborted. Other states are
        /// closed normally. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }


     
}
