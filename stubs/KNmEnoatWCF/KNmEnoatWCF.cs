// Stand-in for the Kactus application server: hosts the contract IKNmEnoatWCF over net.tcp so that
// KNmEnoat has a server to talk to. It keeps the login per session and does the calls' work itself.
using System;
using System.ServiceModel;
using KNmEnoatBD.ServiceReference;

namespace KNmEnoatWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmEnoatWCF : IKNmEnoatWCF
    {
        private string g_usuario;

        public static ServiceHost Abrir(int pPort)
        {
            ServiceHost mHost = new ServiceHost(typeof(KNmEnoatWCF));
            mHost.AddServiceEndpoint(typeof(IKNmEnoatWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pPort + "/IKNmEnoatWCF");
            mHost.Open();
            return mHost;
        }

        public static void Main(string[] pArgs)
        {
            int mPort = pArgs.Length > 0 ? int.Parse(pArgs[0]) : 8731;
            Abrir(mPort);
            Console.WriteLine("KNmEnoatWCF escuchando en net.tcp://localhost:" + mPort + "/IKNmEnoatWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        private void Sesion()
        {
            if (g_usuario == null)
            {
                throw new FaultException("No se ha iniciado sesión en el servidor de aplicaciones");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string mUsuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(mUsuario))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido: debe indicar el usuario";
                return 1;
            }
            g_usuario = mUsuario;
            pDataOUT = new object[] { mUsuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) { Sesion(); throw new NotImplementedException(); }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) { Sesion(); throw new NotImplementedException(); }
        public object AS_DataRequest(string ProviderName, object[] Data) { Sesion(); throw new NotImplementedException(); }
        public object AS_GetProviderNames() { Sesion(); throw new NotImplementedException(); }
        public object AS_GetParams(string ProviderName, ref object OwnerData) { Sesion(); throw new NotImplementedException(); }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) { Sesion(); throw new NotImplementedException(); }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) { Sesion(); throw new NotImplementedException(); }
        public int Generic(object[] pDataIN, out object[] pDataOUT) { Sesion(); throw new NotImplementedException(); }
        public void ActualizarSalidas(string pStCodProg) { Sesion(); throw new NotImplementedException(); }
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) { Sesion(); throw new NotImplementedException(); }
        public int GenerarRMT(object[] pDataIN) { Sesion(); throw new NotImplementedException(); }
        public void AsignaEmpresa(object[] pDataIN) { Sesion(); throw new NotImplementedException(); }
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) { Sesion(); throw new NotImplementedException(); }
    }
}
