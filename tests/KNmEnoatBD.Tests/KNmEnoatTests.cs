/*
 * Tests KNmEnoat against the KNmEnoatWCF server running in the same process. The Servidor fixture
 * opens one host on port 8741 for the whole class and closes it at the end. Each test builds its
 * own KNmEnoat, and the server keeps the user and company per session. The server's SQLite
 * database is static, so every host and test in the process shares it. Tests that create tables
 * therefore use distinct names, and queries on shared tables filter by their own values. Two tests
 * open hosts on 8742 and 8743 so they can stop a server without touching the fixture's.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmEnoatBD;
using Midas;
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
        /// <summary>
        /// The login result is not checked, so a failed login shows only when a later call reaches
        /// the server's session check. The caller must dispose the returned object.
        /// </summary>
        private static KNmEnoat Conectar(string pPuerto = Servidor.Puerto)
        {
            KNmEnoat mEnoat = new KNmEnoat();
            object mDataOut;
            string mError;
            mEnoat.Set_Appserver("localhost", pPuerto);
            mEnoat.ProgramLogin(new object[] { "ana" }, out mDataOut, out mError);
            return mEnoat;
        }

        /// <summary>
        /// Fails the test unless EjecutarSQL returns 0. DataOUT holds only the affected-row count
        /// for a statement with no result columns, and otherwise one tab-joined line per row,
        /// without the header.
        /// </summary>
        private static object[] Sql(KNmEnoat pEnoat, params object[] pDataIN)
        {
            object mDataOut;
            string mError;
            Assert.Equal(0, pEnoat.EjecutarSQL(pDataIN, out mDataOut, out mError));
            return (object[])mDataOut;
        }

        [Fact]
        public void LoginDevuelveElUsuarioYRechazaElUsuarioVacio()
        {
            using (KNmEnoat mEnoat = new KNmEnoat())
            {
                object mDataOut;
                string mError;
                mEnoat.Set_Appserver("localhost", Servidor.Puerto);
                Assert.Equal(0, mEnoat.ProgramLogin(new object[] { "ana" }, out mDataOut, out mError));
                Assert.Equal(new object[] { "ana" }, (object[])mDataOut);
                Assert.Equal(1, mEnoat.ProgramLogin(new object[] { "" }, out mDataOut, out mError));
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
                // This instance never logged in, so the server's session check faults, and the
                // test expects KNmEnoat to rethrow that as COMException with the server's text.
                COMException mError = Assert.Throws<COMException>(() => mEnoat.BuscarFechaServidor());
                Assert.Contains("No se ha iniciado sesión", mError.Message);
            }
        }

        [Fact]
        public void EjecutarSQLCreaInsertaLeeYDevuelveElError()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table sql1 (a, b)");
                // An insert has no result columns, so the server returns only the affected count:
                // two rows give { 2 }.
                Assert.Equal(new object[] { 2 }, Sql(mEnoat, "insert into sql1 values (?, ?), (?, ?)", 1, "x", 2, "y"));
                // The server converts every field with Convert.ToString, so the values come back
                // as strings.
                Assert.Equal(new object[] { "1\tx", "2\ty" }, Sql(mEnoat, "select a, b from sql1 order by a"));
                object mDataOut;
                string mError;
                // The server's EjecutarSQL catches the SQLite error and returns 1 with its message
                // instead of throwing.
                Assert.Equal(1, mEnoat.EjecutarSQL(new object[] { "select * from nada" }, out mDataOut, out mError));
                Assert.Contains("no such table", mError);
            }
        }

        [Fact]
        public void GetRecordsRespetaCountYLosParams()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table reg (a integer)");
                Sql(mEnoat, "insert into reg values (1), (2), (3)");
                IAppServer mServer = mEnoat;
                int mRecs;
                object mParams = DBNull.Value;
                object mOwner = null;
                // With an empty CommandText the whole table is read. Count 2 stops the server
                // after the header and two rows, so RecsOut is 2, not 3.
                Assert.Equal("a\n1\n2", mServer.AS_GetRecords("reg", 2, out mRecs, 0, "", ref mParams, ref mOwner));
                Assert.Equal(2, mRecs);
                // The test expects the DBNull.Value sent as Params to come back as an empty
                // string.
                Assert.Equal("", mParams);
                mParams = 2;
                // The value 2 binds to the single ?, which leaves only a = 3.
                Assert.Equal("a\n3", mServer.AS_GetRecords("reg", -1, out mRecs, 0, "select a from reg where a > ?", ref mParams, ref mOwner));
            }
        }

        [Fact]
        public void ApplyUpdatesInsertaYCuentaLosErrores()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table upd (a primary key, b)");
                IAppServer mServer = mEnoat;
                int mErrores;
                object mOwner = null;
                // MaxErrors 0 keeps the server inserting only while no error has occurred. With no
                // errors it returns null, which the test expects to arrive as DBNull.Value.
                Assert.Equal(DBNull.Value, mServer.AS_ApplyUpdates("upd", "a\tb\n1\tx\n2\ty", 0, out mErrores, ref mOwner));
                Assert.Equal(0, mErrores);
                Assert.Equal(new object[] { "1\tx", "2\ty" }, Sql(mEnoat, "select * from upd order by a"));
                // Row 1 breaks the primary key and gives SQLite's UNIQUE error. Row 3 is still
                // inserted because MaxErrors -1 sets no limit, so ErrorCount is 1.
                Assert.Contains("UNIQUE", (string)mServer.AS_ApplyUpdates("upd", "a\tb\n1\tz\n3\tw", -1, out mErrores, ref mOwner));
                Assert.Equal(1, mErrores);
            }
        }

        [Fact]
        public void NombresYParametrosDeLosProveedores()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table prov (x, y)");
                IAppServer mServer = mEnoat;
                object mOwner = null;
                // sqlite_master lists every table in the shared database, so the test only checks
                // that prov is among them.
                Assert.Contains("prov", ((string)mServer.AS_GetProviderNames()).Split('\n'));
                Assert.Equal("x\ty", mServer.AS_GetParams("prov", ref mOwner));
            }
        }

        [Fact]
        public void RowRequestDevuelveLasFilasDeLaClave()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table fila (k integer, v)");
                Sql(mEnoat, "insert into fila values (1, 'a'), (2, 'b')");
                object mOwner = null;
                // The row packet, k then 2 on the next line, becomes "where k = ?" bound to the
                // text 2. Because k is declared integer, SQLite's affinity makes that text match
                // the stored 2.
                Assert.Equal("k\tv\n2\tb", ((IAppServer)mEnoat).AS_RowRequest("fila", "k\n2", 0, ref mOwner));
            }
        }

        [Fact]
        public void DataRequestEnviaDBNullComoVacio()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                IAppServer mServer = mEnoat;
                // The server joins the array with tabs. The test expects DBNull.Value to reach it
                // as an empty value, which gives an empty string.
                Assert.Equal("a\tb", mServer.AS_DataRequest("p", new object[] { "a", "b" }));
                Assert.Equal("", mServer.AS_DataRequest("p", DBNull.Value));
            }
        }

        [Fact]
        public void ExecuteEjecutaYDevuelveElErrorSQL()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "create table ejec (a)");
                IAppServer mServer = mEnoat;
                object mParams = "5";
                object mOwner = null;
                mServer.AS_Execute("ejec", "insert into ejec values (?)", ref mParams, ref mOwner);
                Assert.Equal(new object[] { "5" }, Sql(mEnoat, "select a from ejec"));
                // Unlike EjecutarSQL, AS_Execute lets the server's fault through, and the test
                // expects it as a COMException.
                Assert.Contains("no such table", Assert.Throws<COMException>(() => mServer.AS_Execute("ejec", "delete from nada", ref mParams, ref mOwner)).Message);
            }
        }

        [Fact]
        public void SalidaConElUsuarioYLaEmpresaAsignada()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                mEnoat.AsignaEmpresa(new object[] { "E01" });
                mEnoat.ActualizarSalidas("NM001");
                // The company is stored in this session and written together with the logged-in
                // user. Filtering on NM001 skips rows that other sessions add to the shared table.
                Assert.Equal(new object[] { "NM001\tana\tE01" }, Sql(mEnoat, "select programa, usuario, empresa from salidas where programa = 'NM001'"));
            }
        }

        [Fact]
        public void PathDeProgramasConocidosYDesconocidos()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                Sql(mEnoat, "insert into programas values ('NM002', '/kactus/nm002.exe')");
                object mDataOut;
                // For each code the server appends pStParams to the stored path. XX has no row in
                // programas, so it gives an empty string.
                mEnoat.BuscarPathProgramaArreglo(new object[] { "NM002", "XX" }, "-p 1", "U", "ana", out mDataOut);
                Assert.Equal(new object[] { "/kactus/nm002.exe -p 1", "" }, (object[])mDataOut);
            }
        }

        [Fact]
        public void GenerarRMTDevuelveElIdDeLaFila()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                int mId = mEnoat.GenerarRMT(new object[] { "a", "b" });
                // The server stores the data tab-joined and returns last_insert_rowid. Reading
                // that rowid back gives a, b and ana joined by tabs.
                Assert.Equal(new object[] { "a\tb\tana" }, Sql(mEnoat, "select datos, usuario from rmt where rowid = ?", mId));
            }
        }

        [Fact]
        public void GenericDevuelveLosDatosYEnviaDBNullComoVacio()
        {
            using (KNmEnoat mEnoat = Conectar())
            {
                object mDataOut;
                Assert.Equal(2, mEnoat.Generic(new object[] { "x", 1 }, out mDataOut));
                Assert.Equal(new object[] { "x", 1 }, (object[])mDataOut);
                // The test expects DBNull.Value to reach the server as one empty element, which
                // comes back with count 1.
                Assert.Equal(1, mEnoat.Generic(DBNull.Value, out mDataOut));
                Assert.Equal(new object[] { "" }, (object[])mDataOut);
            }
        }

        [Fact]
        public void ReconectaEIniciaSesionDeNuevoTrasReiniciarElServidor()
        {
            ServiceHost mHost = KNmEnoatWCF.KNmEnoatWCF.Abrir(8742);
            using (KNmEnoat mEnoat = Conectar("8742"))
            {
                mHost.Close();
                mHost = KNmEnoatWCF.KNmEnoatWCF.Abrir(8742);
                // The reopened host starts new sessions with no user. This call passes only if
                // KNmEnoat reconnects and logs in again, and the static database survives the
                // restart.
                Assert.Equal(new object[] { "1" }, Sql(mEnoat, "select 1"));
            }
            // mHost now holds the reopened host, and this line closes it.
            mHost.Close();
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            KNmEnoat mEnoat = Conectar();
            mEnoat.Dispose();
            Assert.Throws<COMException>(() => mEnoat.BuscarFechaServidor());
        }

        [Fact]
        public void SinServidorElLoginDaUnoYElError()
        {
            ServiceHost mHost = KNmEnoatWCF.KNmEnoatWCF.Abrir(8743);
            using (KNmEnoat mEnoat = Conectar("8743"))
            {
                object mDataOut;
                string mError;
                mHost.Close();
                // The host stays closed, and the test expects login to report failure as 1 with an
                // error text rather than throw.
                Assert.Equal(1, mEnoat.ProgramLogin(new object[] { "ana" }, out mDataOut, out mError));
                Assert.NotEqual("", mError);
            }
        }
    }
}
