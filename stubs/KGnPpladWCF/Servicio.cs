// Stand-in for the application server (contract IKGnPpladWCF), which can't be had here: a real WCF
// service that answers each call from the call's own arguments and its session's state.
using KactusDiscovery;
using KGnPpladBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace KGnPpladWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKGnPpladWCF
    {
        /// <summary>
        /// One store of provider deltas for the whole server.
        /// </summary>
        static readonly Dictionary<string, object> g_proveedores = new Dictionary<string, object>();

        string g_usuario;
        string g_empresa;

        static void Main(string[] args)
        {
            ServiceHost lhost = Abrir(int.Parse(args[0]));
            Console.WriteLine("Sustituto del servidor de aplicaciones, escuchando en " + lhost.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Hosts the service at net.tcp://localhost:{port}/KGnPpladWCF.
        /// </summary>
        public static ServiceHost Abrir(int port)
        {
            ServiceHost lhost = new ServiceHost(typeof(Servicio));
            ServiceEndpoint lendpoint = lhost.AddServiceEndpoint(typeof(IKGnPpladWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KGnPpladWCF");
            KnownTypesOperationBehavior.Aplicar(lendpoint);
            lhost.Open();
            return lhost;
        }

        static string Texto(object value)
        {
            object[] lvarArray = value as object[];
            return lvarArray == null ? Convert.ToString(value) : "[" + string.Join(", ", lvarArray.Select(Texto)) + "]";
        }

        /// <summary>
        /// Prints the call; every operation but ProgramLogin and BuscarFechaServidor needs a login.
        /// </summary>
        void Llamada(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " " + Texto(argumentos));
            if (g_usuario == null && operacion != "ProgramLogin" && operacion != "BuscarFechaServidor")
                throw new FaultException("No se ha iniciado sesión en esta sesión");
        }

        static string Posicion(object[] pDataIN, int index)
        {
            return pDataIN != null && pDataIN.Length > index ? Convert.ToString(pDataIN[index]) : null;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lusuario = Posicion(pDataIN, 0);
            Llamada("ProgramLogin", lusuario);
            if (string.IsNullOrEmpty(lusuario) || string.IsNullOrEmpty(Posicion(pDataIN, 1)))
            {
                pDataOUT = new object[0];
                pStError = "El usuario o la contraseña no son válidos";
                return 1;
            }
            g_usuario = lusuario;
            pDataOUT = new object[] { lusuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)("programas/" + p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            if (pDataIN == null || pDataIN.Length == 0)
                throw new FaultException("No se indicó la empresa");
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lsql = Posicion(pDataIN, 0);
            Llamada("EjecutarSQL", lsql);
            if (string.IsNullOrEmpty(lsql))
            {
                pDataOUT = new object[0];
                pStError = "No se indicó la sentencia SQL";
                return 1;
            }
            pDataOUT = new object[] { g_usuario, g_empresa, lsql };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta);
            lock (g_proveedores)
                g_proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, CommandText, Params);
            object ldelta;
            lock (g_proveedores)
                RecsOut = g_proveedores.TryGetValue(ProviderName, out ldelta) ? 1 : 0;
            return new object[] { ldelta, CommandText, Params };
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (g_proveedores)
                return string.Join(";", g_proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params);
        }
    }
}
