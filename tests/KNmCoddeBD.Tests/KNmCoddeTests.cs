// Pruebas de KNmCodde tal como lo usa el cliente Delphi, contra el servidor de reemplazo abierto en este proceso.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmCoddeBD;
using KNmCoddeWCF;
using Xunit;

namespace KNmCoddeBD.Tests
{
    /// <summary>
    /// An xUnit class fixture: one server on port 8531 is opened when the fixture is built and is
    /// shared by every test in KNmCoddeTests. Host.Close runs after the last of them.
    /// </summary>
    public sealed class Servidor8531 : IDisposable
    {
        public readonly ServiceHost Host = Servidor.Abrir("net.tcp://localhost:8531/", "KNmCoddeWCF");

        public void Dispose()
        {
            Host.Close();
        }
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so Clientes starts empty each time. Every client
    /// made through Crear is disposed after its test.
    /// </summary>
    public class KNmCoddeTests : IClassFixture<Servidor8531>, IDisposable
    {
        private readonly List<KNmCodde> Clientes = new List<KNmCodde>();

        public void Dispose()
        {
            foreach (KNmCodde codde in Clientes)
                codde.Dispose();
        }

        /// <summary>
        /// Crear only sets the address and does no login, so calls other than ProgramLogin are
        /// refused by the server opened here.
        /// </summary>
        private KNmCodde Crear(string direccion = "net.tcp://localhost:8531/")
        {
            KNmCodde codde = new KNmCodde();
            codde.Set_Appserver(direccion, "KNmCoddeWCF");
            Clientes.Add(codde);
            return codde;
        }

        /// <summary>
        /// Logs in with a non-empty user and password, asserting result 0, so the session accepts
        /// further calls.
        /// </summary>
        private KNmCodde Conectar(string direccion = "net.tcp://localhost:8531/")
        {
            KNmCodde codde = Crear(direccion);
            object salida;
            string error;
            Assert.Equal(0, codde.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return codde;
        }

        /// <summary>
        /// The server runs in this process and logs each call on Console. Capturing Console.Out
        /// therefore shows how the arguments arrived. The finally restores the previous writer even
        /// if accion throws, so later tests still write to the console.
        /// </summary>
        private static string Salida(Action accion)
        {
            TextWriter anterior = Console.Out;
            StringWriter escrito = new StringWriter();
            Console.SetOut(escrito);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return escrito.ToString();
        }

        [Fact]
        public void ProgramLogin_ingresa_o_devuelve_el_error_del_servidor()
        {
            KNmCodde codde = Crear();
            object salida;
            string error;
            // An empty password gives result 1 and the server's message. The same client can then
            // log in successfully.
            Assert.Equal(1, codde.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Usuario o clave vacios", error);
            Assert.Equal(0, codde.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal("ana", ((object[])salida)[0]);
        }

        [Fact]
        public void Una_falla_del_servidor_llega_como_COMException()
        {
            KNmCodde codde = Crear();
            // Without a login the server raises a fault, and the test expects it to surface as a
            // COMException that keeps the server's text.
            COMException ex = Assert.Throws<COMException>(() => codde.BuscarFechaServidor());
            Assert.Contains("La sesion no ha sido iniciada", ex.Message);
        }

        [Fact]
        public void Lee_por_un_proveedor()
        {
            KNmCodde codde = Conectar();
            object owner = null, parametros = "", salida;
            int errores, registros;
            // Storing the delta under "lectura" is what makes the name appear in
            // AS_GetProviderNames. It also makes AS_GetRecords return the same bytes with one
            // record.
            codde.AS_ApplyUpdates("lectura", Encoding.UTF8.GetBytes("paquete"), 0, out errores, ref owner);
            Assert.Contains("lectura", (string)codde.AS_GetProviderNames());
            salida = codde.AS_GetRecords("lectura", -1, out registros, 0, "select 1", ref parametros, ref owner);
            Assert.Equal("paquete", Encoding.UTF8.GetString((byte[])salida));
            Assert.Equal(1, registros);
            string linea = Salida(() => salida = codde.AS_RowRequest("lectura", Encoding.UTF8.GetBytes("fila"), 1, ref owner));
            // The logged line shows the row arriving as bytes, decoded to "fila", with OwnerData
            // still null.
            Assert.Contains("AS_RowRequest(lectura, fila, 1, null)", linea);
            Assert.Equal("fila", Encoding.UTF8.GetString((byte[])salida));
            Assert.Equal("a,b", codde.AS_DataRequest("lectura", new object[] { "a", "b" }));
        }

        [Fact]
        public void Escribe_por_un_proveedor()
        {
            KNmCodde codde = Conectar();
            object owner = null, parametros = "";
            int errores;
            // The server returns null from AS_ApplyUpdates, and the test expects the client to
            // hand back DBNull.Value instead.
            Assert.Equal(DBNull.Value, codde.AS_ApplyUpdates("escritura", Encoding.UTF8.GetBytes("delta"), 0, out errores, ref owner));
            Assert.Equal(0, errores);
            // AS_Execute stores the command text per provider and AS_GetParams reads it back, so
            // the pair checks both directions for the same name.
            codde.AS_Execute("escritura", "update t", ref parametros, ref owner);
            Assert.Equal("update t", codde.AS_GetParams("escritura", ref owner));
        }

        [Fact]
        public void Los_DBNull_se_envian_como_un_texto_vacio()
        {
            KNmCodde codde = Conectar();
            object salida, owner = null, parametros = DBNull.Value;
            int registros;
            // The DBNull input is expected to reach the server as a one-element array holding "".
            // The echo therefore counts 1.
            Assert.Equal(1, codde.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            string lineas = Salida(() =>
            {
                Assert.Equal("", codde.AS_DataRequest("nulos", DBNull.Value));
                codde.AS_GetRecords("nulos", -1, out registros, 0, null, ref parametros, ref owner);
            });
            // {""} in the log is that one-element array. The empty slot in the next line is the
            // null CommandText, which arrives as an empty string, while the null OwnerData stays
            // null.
            Assert.Contains("AS_DataRequest(nulos, {\"\"})", lineas);
            Assert.Contains("AS_GetRecords(nulos, -1, 0, , {\"\"}, null)", lineas);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void Generic_devuelve_lo_que_responde_el_servidor()
        {
            object salida;
            Assert.Equal(2, Conectar().Generic(new object[] { "x", "y" }, out salida));
            Assert.Equal(new object[] { "x", "y" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_fecha_del_servidor()
        {
            // The server shares this process and clock, so one minute is ample margin.
            Assert.True(Math.Abs((Conectar().BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void Actualiza_salidas_y_busca_rutas_de_programas()
        {
            KNmCodde codde = Conectar();
            object rutas;
            Assert.Contains("ActualizarSalidas(NM001)", Salida(() => codde.ActualizarSalidas("NM001")));
            codde.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-p", "ADM", "ana", out rutas);
            // No company was assigned in this session, so each path starts with the separator. "
            // -p" follows ".exe".
            Assert.Equal(new object[] { "\\NM001.exe -p", "\\NM002.exe -p" }, rutas);
        }

        [Fact]
        public void GenerarRMT_devuelve_la_respuesta_del_servidor()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_fija_la_empresa_de_la_sesion()
        {
            KNmCodde codde = Conectar();
            object rutas;
            codde.AsignaEmpresa(new object[] { "EMP01" });
            codde.BuscarPathProgramaArreglo(new object[] { "NM001" }, "", "ADM", "ana", out rutas);
            // "EMP01" now prefixes the path, and the empty parameters add nothing after ".exe".
            Assert.Equal(new object[] { "EMP01\\NM001.exe" }, rutas);
        }

        [Fact]
        public void EjecutarSQL_devuelve_el_resultado_o_el_error()
        {
            KNmCodde codde = Conectar();
            object salida;
            string error;
            Assert.Equal(0, codde.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, salida);
            // An empty statement gives result 1 with the server's error text.
            Assert.Equal(1, codde.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("No hay sentencia SQL para ejecutar", error);
        }

        [Fact]
        public void Una_sesion_perdida_reingresa_o_avisa_la_inactividad()
        {
            // A separate host on 8532 is used so that closing it does not disturb the shared
            // fixture. Reopening it leaves the three logged-in clients with sessions the new
            // server never saw.
            ServiceHost host = Servidor.Abrir("net.tcp://localhost:8532/", "KNmCoddeWCF");
            KNmCodde primero = Conectar("net.tcp://localhost:8532/");
            KNmCodde segundo = Conectar("net.tcp://localhost:8532/");
            KNmCodde tercero = Conectar("net.tcp://localhost:8532/");
            host.Close();
            host = Servidor.Abrir("net.tcp://localhost:8532/", "KNmCoddeWCF");
            try
            {
                object salida, owner = null, parametros = "";
                string error;
                int registros;
                // Generic is expected to report inactivity rather than recover. AS_GetRecords and
                // EjecutarSQL are expected to succeed, and the reopened server accepts calls only
                // after ProgramLogin, so those two need a fresh login by the client.
                COMException ex = Assert.Throws<COMException>(() => primero.Generic(new object[] { "x" }, out salida));
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
                segundo.AS_GetRecords("perdida", -1, out registros, 0, "", ref parametros, ref owner);
                Assert.Equal(0, registros);
                Assert.Equal(0, tercero.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            }
            finally
            {
                // Closing in finally frees port 8532 even when an assertion fails.
                host.Close();
            }
        }

        [Fact]
        public void Despues_de_Dispose_una_llamada_falla()
        {
            KNmCodde codde = Conectar();
            codde.Dispose();
            // Any member called after Dispose is expected to fail with a COMException.
            Assert.Throws<COMException>(() => codde.BuscarFechaServidor());
        }
    }
}
