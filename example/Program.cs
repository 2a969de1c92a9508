// Does the COM client's part: Example.exe host port user password
using System;
using System.Text;
using KNmPreadBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Leaving the using block disposes the client; per the tests, calls after that throw
            // COMException.
            using (KNmPread client = new KNmPread())
            {
                // Host and port, as the first two command-line arguments.
                client.Set_Appserver(args[0], args[1]);
                object loginOut;
                string error;
                // Login data travels as an object array; a nonzero result means refusal, with the
                // reason in error.
                int login = client.ProgramLogin(new object[] { args[2], args[3] }, out loginOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                if (login != 0)
                    return;
                // On success loginOut is an object array whose first item is the user.
                Console.WriteLine("User: " + ((object[])loginOut)[0]);

                // The records carry this run's mark, so that the read finds this run's two only.
                string mark = DateTime.Now.Ticks.ToString();
                int errors;
                object ownerData = null;
                client.AS_ApplyUpdates("Example", Encoding.UTF8.GetBytes(mark + " uno\n" + mark + " dos"), 0, out errors, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errors + " errors");
                int count;
                // DBNull.Value stands for no parameters; the tests expect "" back in this ref
                // argument.
                object parameters = DBNull.Value;
                // Count -1 asks for every record that contains the mark, with no limit.
                object records = client.AS_GetRecords("Example", -1, out count, 0, mark, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + count + " records");
                // Records arrive as UTF-8 bytes, one record per line.
                Console.WriteLine(Encoding.UTF8.GetString((byte[])records));
                Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            }
        }
    }
}
