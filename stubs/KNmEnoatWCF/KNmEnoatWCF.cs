// Stand-in for the Kactus application server: hosts the contract IKNmEnoatWCF over net.tcp so that
// KNmEnoat has a server to talk to. It keeps the login per session and does the calls' work on one
// in-memory SQLite database shared by every session. A data packet is text: the first line holds the
// column names, each further line one row, fields separated by a tab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KNmEnoatBD.ServiceReference;

namespace KNmEnoatWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmEnoatWCF : IKNmEnoatWCF
    {
        private static readonly SqliteConnection g_db = new SqliteConnection("Data Source=:memory:");
        private string g_usuario;
        private string g_empresa;

        static KNmEnoatWCF()
        {
            g_db.Open();
            Ejecutar("create table salidas (programa, usuario, empresa, fecha); create table programas (codigo, ruta); create table rmt (datos, usuario, empresa)", new object[0], -1, out _);
        }

        // Runs pStSql with pArgs bound to its ? in order; gives the header and at most pMax rows
        // (all when negative) as lines, or nothing when it is not a query. An SQL error becomes a
        // fault, which leaves the session open (any other exception would fault it).
        private static List<string> Ejecutar(string pStSql, IEnumerable<object> pArgs, int pMax, out int pAfectadas)
        {
            lock (g_db)
            {
                try
                {
                    using (SqliteCommand mCmd = new SqliteCommand(pStSql, g_db))
                    {
                        foreach (object mArg in pArgs)
                        {
                            mCmd.Parameters.Add(new SqliteParameter { Value = mArg ?? DBNull.Value });
                        }
                        using (SqliteDataReader mReader = mCmd.ExecuteReader())
                        {
                            List<string> mLineas = new List<string>();
                            if (mReader.FieldCount > 0)
                            {
                                mLineas.Add(string.Join("\t", Enumerable.Range(0, mReader.FieldCount).Select(mReader.GetName)));
                            }
                            while ((pMax < 0 || mLineas.Count <= pMax) && mReader.Read())
                            {
                                mLineas.Add(string.Join("\t", Enumerable.Range(0, mReader.FieldCount).Select(i => Convert.ToString(mReader.GetValue(i)))));
                            }
                            pAfectadas = mReader.RecordsAffected;
                            return mLineas;
                        }
                    }
                }
                catch (SqliteException e)
                {
                    throw new FaultException(e.Message);
                }
            }
        }

        private static string Paquete(string pStSql, IEnumerable<object> pArgs, int pMax, out int pFilas)
        {
            List<string> mLineas = Ejecutar(pStSql, pArgs, pMax, out _);
            pFilas = mLineas.Count - 1;
            return string.Join("\n", mLineas);
        }

        private static string[][] Filas(object pPaquete)
        {
            return ((string)pPaquete).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t')).ToArray();
        }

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

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            try
            {
                int mAfectadas;
                List<string> mLineas = Ejecutar((string)pDataIN[0], pDataIN.Skip(1), -1, out mAfectadas);
                pDataOUT = mLineas.Count == 0 ? new object[] { mAfectadas } : mLineas.Skip(1).ToArray<object>();
                pStError = "";
                return 0;
            }
            catch (FaultException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            return Paquete(CommandText == "" ? "select * from " + ProviderName : CommandText, Params, Count, out RecsOut);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            string[][] mFilas = Filas(Delta);
            string mStSql = "insert into " + ProviderName + " (" + string.Join(", ", mFilas[0]) + ") values (" + string.Join(", ", mFilas[0].Select(c => "?")) + ")";
            List<string> mErrores = new List<string>();
            foreach (string[] mFila in mFilas.Skip(1).TakeWhile(f => MaxErrors < 0 || mErrores.Count <= MaxErrors))
            {
                try
                {
                    Ejecutar(mStSql, mFila, -1, out _);
                }
                catch (FaultException e)
                {
                    mErrores.Add(e.Message);
                }
            }
            ErrorCount = mErrores.Count;
            return mErrores.Count == 0 ? null : string.Join("\n", mErrores);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Ejecutar(CommandText, Params == null || "".Equals(Params) ? new object[0] : new[] { Params }, -1, out _);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join("\n", Ejecutar("select name from sqlite_master where type = 'table' order by name", new object[0], -1, out _).Skip(1));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Paquete("select * from " + ProviderName, new object[0], 0, out _);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            string[][] mFilas = Filas(Row);
            return Paquete("select * from " + ProviderName + " where " + string.Join(" and ", mFilas[0].Select(c => c + " = ?")), mFilas[1], -1, out _);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return string.Join("\t", Data);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Ejecutar("insert into salidas values (?, ?, ?, ?)", new object[] { pStCodProg, g_usuario, g_empresa, DateTime.Now }, -1, out _);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(c => Ejecutar("select ruta || ' ' || ? from programas where codigo = ?", new[] { pStParams, c }, -1, out _).Skip(1).FirstOrDefault() ?? "").ToArray<object>();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return int.Parse(Ejecutar("insert into rmt values (?, ?, ?); select last_insert_rowid()", new object[] { string.Join("\t", pDataIN), g_usuario, g_empresa }, -1, out _)[1]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }
    }
}
