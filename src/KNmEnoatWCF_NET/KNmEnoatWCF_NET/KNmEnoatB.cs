/*
 * Exposes a COM-visible class that forwards each call from COM clients to a WCF service contract
 * through one shared channel field, `com`. Along the way it converts COM-style variant arguments
 * (`object`, `DBNull`) into the object arrays the contract expects. `Set_Appserver` must run first
 * to create the channel. `ProgramLogin` records its input so that `InicializaServer` can later
 * rebuild the channel and log in again with the same data. Some methods catch communication or
 * timeout errors, reconnect and repeat the call once, while others report those errors as a
 * `COMException` carrying the inactivity message; service faults and all other exceptions are
 * rethrown as `COMException` so COM callers receive an error result.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmEnoatBD
{
    /// <summary>
    /// COM contract for the connection and business operations; the provider-style `AS_*` calls
    /// reach COM through `Midas.IAppServer` and the auto-dual class interface instead.
    /// </summary>
    [Guid("058D2F69-9ECE-4AF6-928A-3B00889A2B0F"), ComVisible(true)]
    public interface IKNmEnoat
    {
        /// <summary>
        /// Until this is called `com` is null, so any other call fails inside its try block and is
        /// reported through the general catch as a `COMException`.
        /// </summary>
        void Set_Appserver(string pHost, string pPort);
        /// <summary>
        /// A return value of 1 means failure: the catches below return 1 for unreachable or
        /// timed-out services, and `InicializaServer` treats 1 as a failed re-login.
        /// </summary>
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
    /// `AutoDual` publishes every public member of the class, including the `AS_*` methods, to both
    /// early- and late-bound COM clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FE53D5D0-1DA2-4135-857F-4451279571DA"), ProgId("KNmEnoatBD.KNmEnoat"), ComVisible(true)]
    public class KNmEnoat : IKNmEnoat, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Single channel shared by every call; `Set_Appserver` replaces it and `Dispose` closes
        /// it.
        /// </summary>
        private ServiceReference.IKNmEnoatWCF com;
        

        /// <summary>
        /// Appended to the exception type name when a call is abandoned because of a timeout or
        /// lost connection, telling the user to log in again after inactivity.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null results are mapped to `DBNull.Value` so the COM caller receives a null variant
        /// rather than an empty reference; communication and timeout errors trigger one reconnect
        /// and retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object mObject;
            try
            {

                mObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (mObject == null)
                {
                    return System.DBNull.Value;

                }
                else
                {
                    return mObject;

                }
            }
            catch (FaultException e)
            {
                // This catch must stay ahead of `CommunicationException` because `FaultException`
                // derives from it; reversed, a service-side fault would trigger a reconnect
                // instead of reaching the caller.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, outside any try, so a second failure
                // propagates as the raw exception rather than as a `COMException`.
                InicializaServer();
                mObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (mObject == null)
                {
                    return System.DBNull.Value;

                }
                else
                {
                    return mObject;

                }
            }
            catch (TimeoutException)
            {
                // Timeouts get the same treatment as lost connections here: reconnect, log in
                // again, repeat the call once.
                InicializaServer();

                mObject = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (mObject == null)
                {
                    return System.DBNull.Value;

                }
                else
                {
                    return mObject;

                }

            }
            catch (Exception e)
            {
                // The type name and message are joined without a separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Normalizes the variant inputs before the call: a null `CommandText` becomes "", and
        /// `Params` is turned into the `object[]` the contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object mObject;
            if (CommandText == null)
            {
                CommandText = "";
            }
            // `DBNull` is replaced by "" so that the wrapping below yields `{ "" }` rather than an
            // array holding `DBNull`.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] ParamsA;
            // An existing array is passed through as the same reference; any single value is
            // wrapped, e.g. `Params` = 5 gives `ParamsA` = `{ 5 }`.
            if (Params is object[])
            {
                ParamsA = (object[])Params;

            }
            else
            {
                ParamsA = new object[1];
                ParamsA[0] = Params;
            }
            try
            {

                mObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsA, ref OwnerData);

                // After a successful call the caller's `Params` is set to an empty string; the
                // array handed back through `ParamsA` is not copied into it.
                Params = "";

                return mObject;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The retry reuses the already-normalized `ParamsA` and `CommandText`, so the
                // conversions above are not repeated.
                mObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsA, ref OwnerData);

                Params = "";

                return mObject;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                mObject = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsA, ref OwnerData);

                Params = "";

                return mObject;

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Any non-`DBNull` `Data` is cast to `object[]`; because the cast happens before the try,
        /// a value of another type raises `InvalidCastException` directly instead of a
        /// `COMException`.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] DataA;
            if (!(Data is System.DBNull))
            {
                DataA = (object[])Data;
            }
            else
            {
                // `DBNull` becomes the one-element array `{ "" }`, the same substitution `Generic`
                // uses.
                DataA = new object[1];
                DataA[0] = "";

            }
            try
            {
                return com.AS_DataRequest(ProviderName, DataA);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only lost connections are retried here; a timeout is reported with the
                // inactivity message and is not retried.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataA);
            }
            catch (TimeoutException e)
            {
                // Example text: "System.TimeoutException" immediately followed by the inactivity
                // message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);

            }

        }

        /// <summary>
        /// Same reconnect-on-communication-error, report-on-timeout pattern as `AS_DataRequest`.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);

            }

        }

        /// <summary>
        /// `OwnerData` is passed by reference so values returned by the service reach the COM
        /// caller.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);

            }

        }

        /// <summary>
        /// Forwards `Row` and `RequestType` unchanged; error handling follows
        /// `AS_GetProviderNames`.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }
         
        /// <summary>
        /// Unlike the other provider calls, a communication error here is not retried; it is
        /// reported as a `COMException` with the exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Kept so that `InicializaServer` can rebuild the channel after a communication or timeout
        /// error.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Each call builds a new channel from a `ServiceWrapper` for the given host and port and
        /// stores it in `com`.
        /// </summary>
        public void Set_Appserver(string pHost, string pPort)
        {
            g_host = pHost;
            g_port = pPort;
            com = new ServiceWrapper<ServiceReference.IKNmEnoatWCF>(pHost, pPort).Channel;
        }


        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays `ProgramLogin` with the
        /// last login input, refreshing `g_data_out` and `g_Txterror`.
        /// </summary>
        void InicializaServer()
        {
            
            Set_Appserver(g_host, g_port);
            // `ProgramLogin` returns 1 when the service is unreachable or times out, so a
            // reconnect that cannot reach the server ends here with the error text as a
            // `COMException`.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            

            }


        }



        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Login input captured by `ProgramLogin` and replayed by `InicializaServer`; the other two
        /// fields only receive the replay's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// The input is stored before the call, so even a login that fails is what a later
        /// reconnect will replay.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                object[] p_data_outA;

                // The COM variant must hold an `object[]`; the cast occurs inside the try, so a
                // wrong type is reported through the general catch.
                int mRetVal = com.ProgramLogin((object[])p_data_in, out  p_data_outA, out  p_txtError);
                p_data_out = p_data_outA;
                return mRetVal;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);


            }
            catch (CommunicationException e)
            {
                // Connection problems are returned as a failure code instead of thrown:
                // `p_data_out` becomes the boxed integer 0, `p_txtError` receives the exception
                // message and the result is 1.
                p_data_out = 0;
                p_txtError = e.Message;

                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;

                return 1;
            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.Message);
            }




        }

        /// <summary>
        /// A `DBNull` input is sent as `{ "" }`, otherwise the variant is cast to `object[]`
        /// outside the try. This call is never retried; both lost connections and timeouts report
        /// the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] pDataINA;
            if (pDataIN is System.DBNull)
            {
                pDataINA = new Object[1];
                pDataINA[0] = "";
            }
            else
            {
                pDataINA = (Object[])pDataIN;
            }
            try
            {
                object[] pDataOUTA;
                int mRetVal = com.Generic(pDataINA, out  pDataOUTA);
                pDataOUT = pDataOUTA;
                return mRetVal;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {

                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                    


            }
            catch (Exception e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);

            }



        }





        /// <summary>
        /// Server-side date lookup with no retry; its messages put two spaces between the type name
        /// and the text, e.g. "System.TimeoutException  " followed by the inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }


        }

        /// <summary>
        /// Follows the same no-retry error mapping as `BuscarFechaServidor`.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }
        }

        /// <summary>
        /// Here the cast of `pArrPrograma` is inside the try, so a non-array argument surfaces as a
        /// `COMException` starting with "System.InvalidCastException  ".
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {

                object[] pDataOUTA;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out  pDataOUTA);
                // The array returned by the service is handed back to COM as a plain object
                // variant.
                pDataOUT = pDataOUTA;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }

        }

        /// <summary>
        /// The return code comes straight from the service; the cast and error mapping match
        /// `BuscarPathProgramaArreglo`.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }


        }

        /// <summary>
        /// No result comes back; failures are reported only through the `COMException` mapping
        /// below.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {

                com.AsignaEmpresa((object[])pDataIN);

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {

                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }

            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }


        }

        /// <summary>
        /// One of the three calls that reconnect and retry after both communication errors and
        /// timeouts, alongside `AS_ApplyUpdates` and `AS_GetRecords`.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUTA;
            int mRetVal;
            try
            {

                mRetVal = com.EjecutarSQL((object[])pDataIN, out pDataOUTA, out  pStError);
                pDataOUT = pDataOUTA;
                return mRetVal;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // `InicializaServer` may itself throw a `COMException` if the replayed login
                // fails, in which case the retry is skipped.
                InicializaServer();

                mRetVal = com.EjecutarSQL((object[])pDataIN, out  pDataOUTA, out  pStError);
                pDataOUT = pDataOUTA;
                return mRetVal;

            }
            catch (TimeoutException)
            {

                InicializaServer();
                mRetVal = com.EjecutarSQL((object[])pDataIN, out  pDataOUTA, out  pStError);
                pDataOUT = pDataOUTA;
                return mRetVal;
                 


            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);

            }

        }




        #region IDisposable Members

        /// <summary>
        /// Does nothing when `Set_Appserver` was never called. A faulted channel is aborted rather
        /// than closed, because closing a faulted WCF communication object throws.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((ICommunicationObject)com).State == CommunicationState.Faulted)
                {
                    ((ICommunicationObject)com).Abort();
                }
                else
                {
                    ((ICommunicationObject)com).Close();
                }
            }


        }

        #endregion
    }

}
