// Stand-in for the application server that KCoPcoenBD reaches: it hosts IKCoPcoenWCF over net.tcp
// on localhost, one instance per session, and keeps rows of text per provider in memory while it
// runs. It runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using KCoPcoenBD.ServiceReference;

namespace AppServer
{
    // Under Mono a FaultException reaches the client with its own reason only when exception details
    // are included in faults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKCoPcoenWCF
    {
        private static readonly Dictionary<string, List<string>> filas = new Dictionary<string, List<string>>();

        private string usuario;
        private string empresa;

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Console.WriteLine("AppServer en " + Abrir(puerto).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKCoPcoenWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKCoPcoenWCF");
            host.Open();
            return host;
        }

        #region Filas
        private void ValidarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha ingresado con ProgramLogin");
        }

        private static int Agregar(string proveedor, object fila)
        {
            lock (filas)
            {
                if (!filas.ContainsKey(proveedor))
                    filas[proveedor] = new List<string>();
                filas[proveedor].Add(Convert.ToString(fila));
                return filas[proveedor].Count;
            }
        }

        private static List<string> Buscar(string proveedor, object texto)
        {
            lock (filas)
            {
                List<string> lista;
                if (!filas.TryGetValue(proveedor, out lista))
                    return new List<string>();
                return lista.Where(f => f.Contains(Convert.ToString(texto))).ToList();
            }
        }
        #endregion

        #region IKCoPcoenWCF
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            pDataOUT = new object[0];
            if (usu == "")
                pStError = "Falta el usuario";
            else if (clave == "")
                pStError = "Falta la clave";
            else
            {
                usuario = usu;
                pDataOUT = new object[] { usu };
                pStError = "";
                return 0;
            }
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidarSesion();
            Agregar(ProviderName, Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidarSesion();
            List<string> lista = Buscar(ProviderName, CommandText);
            if (Count >= 0)
                lista = lista.Take(Count).ToList();
            RecsOut = lista.Count;
            return string.Join("\n", lista);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidarSesion();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            ValidarSesion();
            lock (filas)
            {
                return string.Join(",", filas.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidarSesion();
            return Buscar(ProviderName, "").Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidarSesion();
            return Buscar(ProviderName, Row).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidarSesion();
            lock (filas)
            {
                List<string> lista;
                Params = filas.TryGetValue(ProviderName, out lista) ? lista.RemoveAll(f => f.Contains(CommandText)) : 0;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidarSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidarSesion();
            Agregar("SALIDAS", usuario + " " + empresa + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidarSesion();
            pDataOUT = pArrPrograma.Select(c => (object)(c + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidarSesion();
            return Agregar("RMT", string.Join(",", pDataIN));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidarSesion();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidarSesion();
            string sentencia = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            pStError = "";
            if (sentencia == "")
            {
                pStError = "La sentencia esta vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            return 0;
        }
        #endregion
    }
}
