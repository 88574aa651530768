/*
 * Exposes a session-based WCF service to COM clients. KCoPcoen implements the COM interface
 * IKCoPcoen and the IAppServer members, and each method forwards its call to the channel held in
 * com, casting COM variants to object arrays on the way in. Set_Appserver must run first to open
 * the channel, and ProgramLogin should follow. Its input is kept in g_data_in and replayed by
 * InicializaServer whenever a communication or timeout error makes some methods rebuild the
 * channel and retry once. Service faults, and the errors no method retries, reach the COM caller
 * as a COMException whose text it can read.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using Midas;

namespace KCoPcoenBD
{
    /// <summary>
    /// COM interface with a fixed GUID. Parameters are typed object so COM variants pass through
    /// unchanged, and KCoPcoen casts them to object[] before calling the service.
    /// </summary>
    [ComVisible(true), Guid("527CD1F9-EE60-4005-B206-7145592588DE")]
    public interface IKCoPcoen
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that every call
        /// uses. valueA and valueB are kept as the server and port for later reconnects.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns the service's code. On a network failure or timeout it returns 1 instead and
        /// puts the error text in p_txtError.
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

    [ComVisible(true),
    Guid("F3CCF936-C042-4FC0-AACA-7611B7E246A0"),
    ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KCoPcoenBD.KCoPcoen")]

    public class KCoPcoen : IKCoPcoen, IAppServer, IDisposable

    {
        /// <summary>
        /// Channel to the service. It stays null until Set_Appserver runs and is replaced on each
        /// reconnect.
        /// </summary>
        ServiceReference.IKCoPcoenWCF com;

        /// <summary>
        /// Last login input. InicializaServer replays it to open a new session after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the outputs of the replayed login. Only g_Txterror is read, as the text of
        /// the exception thrown when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint values saved by Set_Appserver so InicializaServer can rebuild the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Appended to the exception type name when a call fails on the network without a retry. It
        /// tells the user that the inactivity time ran out and to sign in again.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region IAppServer Members
        /// <summary>
        /// Communication and timeout errors rebuild the channel and retry once. The retry runs
        /// outside the try, so any exception it raises reaches the caller as it is, not as a
        /// COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                {
                    // A null result becomes DBNull.Value, so the COM caller receives a DBNull
                    // variant rather than a null reference.
                    return DBNull.Value;
                }
                return x;
            }
            catch (FaultException e)
            {
                // This catch must stay ahead of the CommunicationException one, because
                // FaultException derives from it. If the order were reversed, a service fault
                // would trigger a reconnect and retry.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login fails, InicializaServer throws a COMException and the
                // retry below does not run.
                InicializaServer();
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                {
                    return DBNull.Value;
                }
                return x;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                {
                    return DBNull.Value;
                }
                return x;
            }
            catch (Exception e)
            {
                // Prefixing the type name lets the COM caller tell errors apart. For example, a
                // NullReferenceException here means Set_Appserver never opened the channel.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service expects a non-null command string, so a null CommandText becomes "".
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            object[] ars;

            // Any non-array value is wrapped in a one-element array. Params = 5 goes out as [5],
            // and DBNull, already turned into "", goes out as [""].
            if (Params is object[])
                ars = (object[])Params;
            else
            {
                ars = new object[1];
                ars[0] = Params;
            }

            try
            {
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ars, ref OwnerData);
                // Params is reset to "" after the call, so any values the service writes back into
                // ars are not returned to the caller.
                Params = "";
                return aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ars, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ars, ref OwnerData);
                Params = "";
                return aux;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ars;

            // Data must be DBNull or an object array. The cast sits before the try, so any other
            // type raises InvalidCastException outside the error handling below.
            if (!(Data is DBNull))
                ars = (object[])Data;
            else
            {
                ars = new object[1];
                ars[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ars);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried here. A timeout goes straight to the
                // caller with the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ars);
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
                // The retry follows the same rule as AS_DataRequest: one attempt after a rebuild,
                // and none for timeouts.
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
        /// Unlike the other IAppServer members, no error here triggers a reconnect. Communication
        /// errors become a COMException with their own message.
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

        #region Logica Programas
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, even if the login then fails, so a later reconnect
                // replays this input.
                g_data_in = p_data_in;

                // The cast runs inside the try, so a non-array input ends in the general catch as
                // a COMException.
                object[] ipDataIN = (object[])p_data_in;

                object[] opDataOUT;

                int returnValue = com.ProgramLogin(ipDataIN, out opDataOUT, out p_txtError);

                p_data_out = opDataOUT;

                return returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Network failures are reported through the return value rather than thrown:
                // p_data_out holds a boxed 0 and p_txtError the exception message.
                // InicializaServer relies on this return of 1.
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
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ipDataIN;

            // DBNull input becomes the one-element array [""], as in AS_DataRequest.
            if (pDataIN is DBNull)
            {
                ipDataIN = new object[1];
                ipDataIN[0] = "";
            }
            else
                ipDataIN = (object[])pDataIN;

            try
            {
                object[] opDataOUT;

                int returnValue = com.Generic(ipDataIN, out opDataOUT);

                pDataOUT = opDataOUT;

                return returnValue;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic retries nothing. Communication and timeout errors both end with the
                // inactivity message.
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

        /// <summary>
        /// From here on, each message separates the type name from the text with two spaces.
        /// </summary>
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

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object array, and only the service's output array is
                // handed back through pDataOUT.
                object[] ipArrPrograma = (object[])pArrPrograma;
           
                object[] opDataOUT;

                com.BuscarPathProgramaArreglo(ipArrPrograma, pStParams, pStTipUsua, pStCodUsua, out opDataOUT);

                pDataOUT = opDataOUT;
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged. Any other value type fails
                // this cast and is reported through the general catch.
                object[] ipDataIN = (object[])pDataIN;
             
                return com.GenerarRMT(ipDataIN);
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The call returns nothing, so the only sign of failure is the COMException thrown
                // below.
                object[] ipDataIN = (object[])pDataIN;

                com.AsignaEmpresa(ipDataIN);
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
        /// Like AS_ApplyUpdates, this method retries once after both communication errors and
        /// timeouts.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] ipDataIN, opDataOUT;
            int result;

            try
            {
                ipDataIN = (object[])pDataIN;

                result = com.EjecutarSQL(ipDataIN, out opDataOUT, out pStError);

                pDataOUT = opDataOUT;

                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                // The cast is repeated because C# does not treat ipDataIN as assigned inside a
                // catch when its assignment sits in the try.
                ipDataIN = (object[])pDataIN;

                result = com.EjecutarSQL(ipDataIN, out opDataOUT, out pStError);

                pDataOUT = opDataOUT;

                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();

                ipDataIN = (object[])pDataIN;

                result = com.EjecutarSQL(ipDataIN, out opDataOUT, out pStError);

                pDataOUT = opDataOUT;

                return result;
            }
            catch (Exception e) 
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region Metodos internos

        /// <summary>
        /// Rebuilds the channel from the saved server and port, then logs in again with the saved
        /// input. The service contract requires a session, so a new channel has no login until one
        /// is sent.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // This nested ProgramLogin call catches communication and timeout errors itself and
            // returns 1, so a second network failure throws here with its reason, as a failed
            // login does.
            if ((ProgramLogin(g_data_in, out g_data_out, out g_Txterror)) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_puerto = valueB;
            // Any previous channel is released, as in Dispose, before it is replaced.
            Dispose();
            // The new channel is built from the same two values that were just saved for
            // reconnects.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKCoPcoenWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because WCF's Close throws on a faulted channel. A channel
        /// in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
        }
        #endregion
    }


}
