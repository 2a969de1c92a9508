// Stand-in for the application server's service: answers each operation of IKNmPreadWCF from its
// input and from an in-memory store of text records by provider name, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmPreadBD.ServiceReference;

namespace KNmPreadWCF
{
    // Mono sends a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Service : IKNmPreadWCF
    {
        private static readonly Dictionary<string, List<string>> Store = new Dictionary<string, List<string>>();
        private bool loggedIn;

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = null;
            pStError = string.IsNullOrEmpty(user) ? "Falta el usuario" : string.IsNullOrEmpty(password) ? "Falta la clave" : "";
            if (pStError != "")
                return 1;
            loggedIn = true;
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Append(ProviderName, Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Store)
            {
                IEnumerable<string> found = Records(ProviderName).Where(r => r.Contains(CommandText));
                string[] records = (Count < 0 ? found : found.Take(Count)).ToArray();
                RecsOut = records.Length;
                return Encoding.UTF8.GetBytes(string.Join("\n", records));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Require();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            lock (Store)
            {
                Require();
                return string.Join(";", Store.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Store)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Store)
                return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Store)
                Params = Records(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Require();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Require();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Append("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Require();
            pDataOUT = pArrPrograma.Select(p => (object)string.Join("/", pStTipUsua, pStCodUsua, p, pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Append("GenerarRMT", pDataIN);
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Append("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Require();
            bool empty = string.IsNullOrEmpty(pDataIN[0] as string);
            pDataOUT = empty ? null : pDataIN;
            pStError = empty ? "La sentencia SQL esta vacia" : "";
            return empty ? 1 : 0;
        }

        private void Require()
        {
            if (!loggedIn)
                throw new FaultException("La sesion no ha iniciado: llame primero ProgramLogin");
        }

        private void Append(string provider, params object[] records)
        {
            lock (Store)
            {
                Require();
                List<string> stored;
                if (!Store.TryGetValue(provider, out stored))
                    Store[provider] = stored = new List<string>();
                stored.AddRange(records.Select(Convert.ToString));
            }
        }

        // The provider's records, or none for a provider that has stored nothing; callers hold the
        // lock on Store.
        private List<string> Records(string provider)
        {
            Require();
            List<string> records;
            return Store.TryGetValue(provider, out records) ? records : new List<string>();
        }
    }
}
