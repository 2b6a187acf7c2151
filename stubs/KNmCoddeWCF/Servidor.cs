// Stand-in for Kactus's application server: hosts the contract IKNmCoddeWCF over net.tcp and
// answers each call from its arguments or from what the session sent before. It is not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmCoddeBD.ServiceReference;

namespace KNmCoddeWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmCoddeWCF
    {
        private static readonly Dictionary<string, object> Paquetes = new Dictionary<string, object>();
        private static readonly Dictionary<string, string> Comandos = new Dictionary<string, string>();
        private string Usuario;
        private string Empresa;

        public static ServiceHost Abrir(string direccion, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor), new Uri(direccion));
            host.AddServiceEndpoint(typeof(IKNmCoddeWCF), new NetTcpBinding(SecurityMode.None), servicio);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? args[0] : "net.tcp://localhost:8523/", args.Length > 1 ? args[1] : "KNmCoddeWCF");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Texto(object valor)
        {
            if (valor == null) return "null";
            if (valor is byte[]) return Encoding.UTF8.GetString((byte[])valor);
            if (valor is object[]) return "{" + string.Join(", ", ((object[])valor).Select(item => "\"" + Texto(item) + "\"")) + "}";
            return valor.ToString();
        }

        private static string Elemento(object[] datos, int indice)
        {
            return datos != null && datos.Length > indice ? datos[indice] as string : null;
        }

        private void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (operacion != "ProgramLogin" && Usuario == null)
                throw new FaultException("La sesion no ha sido iniciada: ingrese con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", (object)pDataIN);
            string usuario = Elemento(pDataIN, 0);
            string clave = Elemento(pDataIN, 1);
            if (string.IsNullOrEmpty(usuario) || string.IsNullOrEmpty(clave))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacios";
                return 1;
            }
            Usuario = usuario;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", (object)pDataIN);
            Empresa = Texto(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            string parametros = string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams;
            pDataOUT = pArrPrograma.Select(codigo => (object)(Empresa + "\\" + Texto(codigo) + ".exe" + parametros)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", (object)pDataIN);
            string sentencia = Elemento(pDataIN, 0);
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = new object[0];
                pStError = "No hay sentencia SQL para ejecutar";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Paquetes) Paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object paquete;
            lock (Paquetes) Paquetes.TryGetValue(ProviderName, out paquete);
            RecsOut = paquete == null ? 0 : 1;
            return paquete;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (Paquetes) return string.Join(",", Paquetes.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data.Select(Texto));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (Comandos) Comandos[ProviderName] = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            string comando;
            lock (Comandos) Comandos.TryGetValue(ProviderName, out comando);
            return comando;
        }
    }
}
