using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmEnoatBD;
using Xunit;

namespace KNmEnoatBD.Tests
{
    public class Servidor : IDisposable
    {
        public const string Puerto = "8741";
        public ServiceHost Host = KNmEnoatWCF.KNmEnoatWCF.Abrir(int.Parse(Puerto));

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class KNmEnoatTests : IClassFixture<Servidor>
    {
        private static KNmEnoat Conectar(string pUsuario, out int pRetVal, out object pDataOut, out string pError)
        {
            KNmEnoat mEnoat = new KNmEnoat();
            mEnoat.Set_Appserver("localhost", Servidor.Puerto);
            pRetVal = mEnoat.ProgramLogin(new object[] { pUsuario }, out pDataOut, out pError);
            return mEnoat;
        }

        private static KNmEnoat Conectar()
        {
            int mRetVal;
            object mDataOut;
            string mError;
            return Conectar("ana", out mRetVal, out mDataOut, out mError);
        }

        [Fact]
        public void LoginDevuelveElUsuarioYRechazaElUsuarioVacio()
        {
            int mRetVal;
            object mDataOut;
            string mError;
            using (Conectar("ana", out mRetVal, out mDataOut, out mError))
            {
                Assert.Equal(0, mRetVal);
                Assert.Equal(new object[] { "ana" }, (object[])mDataOut);
            }
            using (Conectar("", out mRetVal, out mDataOut, out mError))
            {
                Assert.Equal(1, mRetVal);
                Assert.Contains("Usuario no válido", mError);
            }
        }

        [Fact]
        public void FechaDelServidor()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Assert.InRange(mEnoat.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            using (KNmEnoat mEnoat = new KNmEnoat())
            {
                mEnoat.Set_Appserver("localhost", Servidor.Puerto);
                COMException mError = Assert.Throws<COMException>(() => mEnoat.BuscarFechaServidor());
                Assert.Contains("No se ha iniciado sesión", mError.Message);
            }
        }
    }
}
