// The host's part, as a Delphi DataSnap application does it through COM: Host.exe HOST PORT USER
using System;
using KNmEnoatBD;
using Midas;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] pArgs)
        {
            using (KNmEnoat mEnoat = new KNmEnoat())
            {
                object mDataOut;
                string mError;
                mEnoat.Set_Appserver(pArgs[0], pArgs[1]);
                // pArgs[0] and pArgs[1] are the server's host and port, and pArgs[2] is the user,
                // sent as the only login value. Any nonzero result ends the program with code 1
                // and the error text.
                if (mEnoat.ProgramLogin(new object[] { pArgs[2] }, out mDataOut, out mError) != 0)
                {
                    Console.WriteLine(mError);
                    return 1;
                }
                Console.WriteLine("Fecha del servidor: " + mEnoat.BuscarFechaServidor());
                mEnoat.EjecutarSQL(new object[] { "create table if not exists ejemplo (codigo, nombre)" }, out mDataOut, out mError);

                // KNmEnoat also implements the Midas IAppServer interface, so the same object
                // answers the DataSnap provider calls.
                IAppServer mServer = mEnoat;
                int mCuenta;
                object mOwnerData = null;
                object mParams = DBNull.Value;
                // The delta is a text packet with a tab-separated header of column names, then one
                // line per row, here two rows.
                mServer.AS_ApplyUpdates("ejemplo", "codigo\tnombre\n1\tAna\n2\tLuis", -1, out mCuenta, ref mOwnerData);
                Console.WriteLine(mServer.AS_GetRecords("ejemplo", -1, out mCuenta, 0, "", ref mParams, ref mOwnerData));
                mEnoat.ActualizarSalidas("Host");
            }
            return 0;
        }
    }
}
