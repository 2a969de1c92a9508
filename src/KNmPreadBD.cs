/*
 * Exposes a COM-visible component that forwards calls from a COM client to a sessionful WCF
 * channel of type IKNmPreadWCF and turns service errors into COMException. Set_Appserver builds
 * the channel from two values and keeps them. ProgramLogin keeps its input array, so
 * InicializaServer can rebuild the channel and log in again with the same data. When a call fails
 * with a CommunicationException, the Midas.IAppServer methods (except AS_Execute) take that path
 * and then repeat the call once. COM Variants are adapted on the way: in AS_GetRecords,
 * AS_DataRequest and Generic a DBNull input becomes the one-element array {""}, and a null
 * AS_ApplyUpdates result becomes DBNull.
 */
using System;
using KNmPreadBD.ServiceReference;

using System.Runtime.InteropServices;

namespace KNmPreadBD
{
    /// <summary>
    /// The fixed Guid keeps the COM interface identity stable, so registered clients keep binding
    /// to it. Members take object where COM passes Variants, and the class casts those to object[]
    /// for the service.
    /// </summary>
    [Guid("3B463D2D-98E2-4CFF-9B7D-0ED2344CDD3A")]
    [ComVisible(true)]
    public interface IKNmPread
    {
         void Set_Appserver(string valueA, string valueB);
         /// <summary>
         /// Returns the service's login code; zero means success, since InicializaServer treats any
         /// nonzero value as a failed login.
         /// </summary>
         int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
         int Generic(object pDataIN, out object pDataOUT);
         DateTime BuscarFechaServidor();
         void ActualizarSalidas(string pStCodProg);
         void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
         int GenerarRMT(object pDataIN);
         void AsignaEmpresa(object pDataIN);
         int EjecutarSQL(object pDataIN, out  object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a class interface, so COM clients can bind early or late; the ProgId is
    /// the name used to create the component by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("DF0CFF4F-25B2-4368-8102-940F985F7317")]
    [ProgId("KNmPreadBD.KNmPread")]
    [ComVisible(true)]
    public class KNmPread : IKNmPread, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Inactivity text added after the exception type name in COMExceptions for timeouts in the
        /// Midas methods. In the other service methods except ProgramLogin it is also used for
        /// communication failures.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The WCF channel stays null until Set_Appserver runs. Any call made before then fails
        /// with a NullReferenceException, which the catch-all turns into a COMException.
        /// </summary>
        private IKNmPreadWCF com = null;
        /// <summary>
        /// Last login input, stored by ProgramLogin so that InicializaServer can replay the same
        /// login after reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Out targets for the replayed login; g_Txterror supplies the COMException text when that
        /// login returns nonzero.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Connection values stored by Set_Appserver so that InicializaServer can build a new
        /// channel from them.
        /// </summary>
        string g_valueA;
        string g_valueB;


        public KNmPread()
        {
        }

        /// <summary>
        /// Re-creates the channel and logs in again from stored values, so Set_Appserver and
        /// ProgramLogin must both have run before, since their saved arguments are replayed.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_valueA, g_valueB);
            // A nonzero login result becomes a COM error carrying the server's error text, or the
            // timeout text when the login timed out.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // A new channel replaces the current one; the previous channel is aborted first.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // The two values go to ServiceWrapper unchanged; only its Channel is kept in this
            // class.
            KactusDiscovery.ServiceWrapper<IKNmPreadWCF> client = new KactusDiscovery.ServiceWrapper<IKNmPreadWCF>(valueA, valueB);
            com = client.Channel;
        }

        #region Interfaz con COM

        /// <summary>
        /// A null service result is returned as DBNull.Value, which reaches the COM caller as a
        /// null Variant instead of an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first.
            // Otherwise a server fault would trigger a reconnect and retry instead of surfacing
            // the server's message.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects, then retries once. This code is outside the try, so an exception
                // from InicializaServer or the repeated call leaves the method as thrown, not
                // wrapped by the handlers below.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException e)
            {
                // TimeoutException is not a CommunicationException, so timeouts never reconnect;
                // the text is the type name, two spaces, then the inactivity message.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes COM inputs: a null CommandText becomes "" and a DBNull Params becomes "",
            // which the next step wraps as {""}.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] ArParams;
            // The service takes object[]. An array passes as is and anything else is wrapped; for
            // example, Params = 7 gives {7} and Params = null gives {null}.
            if (Params is object[])
                ArParams = (object[])Params;
            else
            {
                ArParams = new object[1];
                ArParams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArParams, ref OwnerData);
                // After a successful call the caller's Params is reset to ""; the ArParams the
                // service sent back by ref is not copied into it.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException e)
            {
                // Unlike AS_ApplyUpdates, the type name and the inactivity text are joined with no
                // separator.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objarr;
            // Anything that is not DBNull is cast to object[]. The cast is outside the try, so a
            // scalar Data raises InvalidCastException without the COMException wrapping.
            if (!(Data is DBNull))
                objarr = (object[])Data;
            else
            {
                objarr = new object[1];
                objarr[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objarr);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objarr);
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
        /// Follows the same reconnect-and-retry pattern as AS_ApplyUpdates, with no adaptation of
        /// input or result.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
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
        /// OwnerData travels by ref to the service and back to the COM caller from whichever
        /// attempt completes.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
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

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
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
        /// Unlike the other Midas methods, a CommunicationException here is not retried. It is
        /// wrapped with its own message, and the channel is not rebuilt.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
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

        #region Programas en NET


        /// <summary>
        /// The input is stored before anything else, so even a failing login becomes the data
        /// InicializaServer replays later.
        /// </summary>
        public int ProgramLogin(object p_data_in, /*[Out]*/ out object p_data_out, /*[Out]*/ out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-array input fails this cast inside the try, so the catch-all reports it as
                // a COMException with only the exception message.
                object[] pDataAUX = (object[])p_data_in;
                object[] pDataOUT;
                int retVal = com.ProgramLogin(pDataAUX, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return retVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                // Both branches throw the same COMException, so the channel state does not change
                // the outcome. ProgramLogin never reconnects, so a communication failure during
                // InicializaServer's replay surfaces as this COMException.
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened)
                {
                    throw new COMException(comEx.Message);
                }
                else
                    throw new COMException(comEx.Message);
            }
            catch (TimeoutException tme)
            {
                // A timeout does not throw. It returns the failure code 1, sets p_data_out to 0
                // and puts the timeout text in p_txtError.
                p_data_out = 0;
                p_txtError = tme.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object  pDataIN, out object  pDataOUT)
        {
            
            object[] pDataAUXIN;
            // A DBNull input becomes {""}. Any other value is cast to object[] before the try, so
            // a scalar input raises InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                pDataAUXIN = new object[1];
                pDataAUXIN[0] = "";
            }
            else
                pDataAUXIN = (object[])pDataIN;
            try
            { 
                object[] pDataAUXOUT;
                int retVal = com.Generic(pDataAUXIN, out pDataAUXOUT);
                pDataOUT = pDataAUXOUT;
                return retVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                // Communication failures are not retried here; the message is the exception type
                // name followed directly by the inactivity text.
                throw new COMException(comEx.GetType().FullName + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion Programas en SQL

        /// <summary>
        /// Close on a faulted channel throws, while Abort does not, so the state check keeps
        /// Dispose from raising during cleanup.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                //Verificar sí la conexión del canal esta fallida, en ese caso solo ejecutar "Abort".
                //De lo contrario ejecturar "Close". 
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

        #region Fechas Servidor
        /// <summary>
        /// Passes the server's clock value through unchanged; the COMException texts here separate
        /// the type name and message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            } 
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region Actualizar Resultados

        /// <summary>
        /// The program code goes to the service unconverted; like every method after ProgramLogin,
        /// a communication failure is reported, not retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion Actualizar Resultados

        #region BuscarPathProgramaArreglo
        /// <summary>
        /// pArrPrograma must hold an object[], as a COM array of Variants does. The cast is inside
        /// the try, so anything else ends as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataAUXIN = (object[])pArrPrograma;
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo(pDataAUXIN, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        //IMPLEMENTACION DE FUNCIONES GENERADAS EN EL .NET
        #region implementacion de funciones generadas en el .net

        #region ProgramasenNET
        #region GenerarRMT
        public int GenerarRMT(object pDataIN)
        {
            // Returns the service's integer result unchanged; a non-array input reaches the
            // catch-all and becomes a COMException.
            try
            {
                object[] pDataAUXIN = (object[])pDataIN;
                return com.GenerarRMT(pDataAUXIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        #region AsignaEmpresa
        public void AsignaEmpresa(object pDataIN)
        {
            // Sends the array and returns nothing. Any failure other than a server fault,
            // including a bad cast, ends as a COMException whose text starts with the exception
            // type name.
            try
            {
                object[] pDataAUXIN = (object[])pDataIN;
                com.AsignaEmpresa(pDataAUXIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        #region EjecutarSQL
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // pDataOUT and pStError come from the service only on success; every failure path
            // throws instead of returning a code.
            try
            {
                object[] pDataAUXIN = (object[])pDataIN;
                object[] pDataAUXOUT;
                int retVal = com.EjecutarSQL(pDataAUXIN, out pDataAUXOUT, out pStError);
                pDataOUT = pDataAUXOUT;
                return retVal;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException comEx)
            {
                throw new COMException(comEx.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tme)
            {
                throw new COMException(tme.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
 
        #endregion Programas en NET

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        #endregion implementacion de funciones generadas
    }
}
