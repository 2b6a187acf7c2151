// Ejemplo de cliente: hace la parte del programa Delphi que crea KNmCodde, se conecta, ingresa
// y llama sus miembros. Lee un comando por linea: el nombre del miembro y sus argumentos.
using System;
using System.Linq;
using System.Text;
using KNmCoddeBD;

namespace Cliente
{
    public static class Cliente
    {
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("uso: mono Cliente.exe <direccion> <servicio> <usuario> <clave>");
                return;
            }
            KNmCodde codde = new KNmCodde();
            codde.Set_Appserver(args[0], args[1]);
            // This call sits outside the try in the loop, so an exception during the initial login
            // leaves Main instead of being printed. The user and password are split on spaces like
            // any command line, so a value containing a space becomes extra array elements.
            Ejecutar(codde, "ProgramLogin " + args[2] + " " + args[3]);
            string linea;
            // Each line of standard input runs as one command until the input ends.
            while ((linea = Console.ReadLine()) != null)
            {
                // A failed call is printed and reading continues. That includes a missing word (an
                // out-of-range index) or a non-numeric count (a format error).
                try
                {
                    Ejecutar(codde, linea);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            // This is reached only when the input ends; a "Dispose" command earlier does not stop
            // the loop.
            codde.Dispose();
        }

        /// <summary>
        /// Arrays print their length, then each element, with the index appended to the name. For
        /// example, x = {"a", {"b"}} prints "x: 2 elementos", "x[0]: a", "x[1]: 1 elementos" and
        /// "x[1][0]: b". Byte arrays are decoded as UTF-8, and null and DBNull get distinct labels.
        /// </summary>
        private static void Mostrar(string nombre, object valor)
        {
            if (valor is object[])
            {
                object[] items = (object[])valor;
                Console.WriteLine(nombre + ": " + items.Length + " elementos");
                for (int i = 0; i < items.Length; i++)
                    Mostrar(nombre + "[" + i + "]", items[i]);
            }
            else if (valor is byte[])
                Console.WriteLine(nombre + ": " + Encoding.UTF8.GetString((byte[])valor));
            else
                Console.WriteLine(nombre + ": " + (valor == null ? "(null)" : valor is DBNull ? "(DBNull)" : valor));
        }

        private static void Ejecutar(KNmCodde codde, string linea)
        {
            // Runs of spaces count as one separator, and an empty or all-space line does nothing.
            // The first word chooses the member, and the remaining words are its arguments.
            string[] w = linea.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            // Rejoins the words from index k with single spaces, so repeated spaces in the input
            // are lost. When k is past the last word the result is "".
            Func<int, string> texto = k => string.Join(" ", w.Skip(k));
            // For "Generic a b", arreglo(1) is {"a", "b"}; for "Generic" alone it is DBNull.Value
            // rather than an empty array.
            Func<int, object> arreglo = k => w.Length > k ? (object)w.Skip(k).Cast<object>().ToArray() : DBNull.Value;
            Func<int, object> paquete = k => Encoding.UTF8.GetBytes(texto(k));
            // owner starts as null and parametros as DBNull for every command. Both are passed by
            // ref and printed afterwards to show what came back.
            object salida, owner = null, parametros = DBNull.Value;
            string error;
            int cuenta;
            switch (w[0])
            {
                case "Set_Appserver":
                    codde.Set_Appserver(w[1], w[2]);
                    break;
                case "ProgramLogin":
                    Mostrar("resultado", codde.ProgramLogin(arreglo(1), out salida, out error));
                    Mostrar("p_data_out", salida);
                    Mostrar("p_txtError", error);
                    break;
                case "Generic":
                    Mostrar("resultado", codde.Generic(arreglo(1), out salida));
                    Mostrar("pDataOUT", salida);
                    break;
                case "BuscarFechaServidor":
                    Mostrar("resultado", codde.BuscarFechaServidor());
                    break;
                case "ActualizarSalidas":
                    codde.ActualizarSalidas(texto(1));
                    break;
                case "BuscarPathProgramaArreglo":
                    // Words 1 to 3 are the parameters, user type and user code. The program codes
                    // start at word 4, so with no codes the array argument is DBNull.
                    codde.BuscarPathProgramaArreglo(arreglo(4), w[1], w[2], w[3], out salida);
                    Mostrar("pDataOUT", salida);
                    break;
                case "GenerarRMT":
                    Mostrar("resultado", codde.GenerarRMT(arreglo(1)));
                    break;
                case "AsignaEmpresa":
                    codde.AsignaEmpresa(arreglo(1));
                    break;
                case "EjecutarSQL":
                    // The rest of the line becomes a single element, so the SQL text may contain
                    // spaces.
                    Mostrar("resultado", codde.EjecutarSQL(new object[] { texto(1) }, out salida, out error));
                    Mostrar("pDataOUT", salida);
                    Mostrar("pStError", error);
                    break;
                case "AS_GetProviderNames":
                    Mostrar("resultado", codde.AS_GetProviderNames());
                    break;
                case "AS_GetParams":
                    Mostrar("resultado", codde.AS_GetParams(w[1], ref owner));
                    Mostrar("OwnerData", owner);
                    break;
                case "AS_GetRecords":
                    // Word 1 is the provider and word 2 the record count, and Options is always 0
                    // here. For "AS_GetRecords lectura -1 select 1" the command text is "select
                    // 1".
                    Mostrar("resultado", codde.AS_GetRecords(w[1], int.Parse(w[2]), out cuenta, 0, texto(3), ref parametros, ref owner));
                    Mostrar("RecsOut", cuenta);
                    Mostrar("Params", parametros);
                    Mostrar("OwnerData", owner);
                    break;
                case "AS_ApplyUpdates":
                    // For "AS_ApplyUpdates lectura 0 hola mundo" the provider is "lectura",
                    // MaxErrors is 0 and Delta holds the UTF-8 bytes of "hola mundo".
                    Mostrar("resultado", codde.AS_ApplyUpdates(w[1], paquete(3), int.Parse(w[2]), out cuenta, ref owner));
                    Mostrar("ErrorCount", cuenta);
                    Mostrar("OwnerData", owner);
                    break;
                case "AS_RowRequest":
                    Mostrar("resultado", codde.AS_RowRequest(w[1], paquete(3), int.Parse(w[2]), ref owner));
                    Mostrar("OwnerData", owner);
                    break;
                case "AS_DataRequest":
                    Mostrar("resultado", codde.AS_DataRequest(w[1], arreglo(2)));
                    break;
                case "AS_Execute":
                    parametros = null; // sin parametros: un DBNull en Params no se puede enviar por WCF
                    codde.AS_Execute(w[1], texto(2), ref parametros, ref owner);
                    Mostrar("Params", parametros);
                    Mostrar("OwnerData", owner);
                    break;
                case "Dispose":
                    // Commands after this are still read and sent. Main also calls Dispose again
                    // when the input ends.
                    codde.Dispose();
                    break;
                default:
                    // An unknown name only prints a message; it does not throw, so it never
                    // reaches the catch in Main.
                    Console.WriteLine("miembro desconocido: " + w[0]);
                    break;
            }
        }
    }
}
