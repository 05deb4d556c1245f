/*
 * Connects a KNmPaCar to the application server whose host and port are the first two arguments,
 * logs in as the user in the third, prints the answer of one call each to BuscarFechaServidor,
 * Generic, EjecutarSQL and AS_GetRecords, then disposes the client.
 */
using System;
using KNmPaCarBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: mono Example.exe HOST PORT USER
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var car = new KNmPaCar();
            car.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = car.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + car.BuscarFechaServidor());

            int generic = car.Generic(new object[] { "empresa", 1 }, out dataOut);
            // The cast throws InvalidCastException if dataOut holds anything but an object array.
            Console.WriteLine("Generic: " + generic + " " + string.Join(",", (object[])dataOut));

            int sql = car.EjecutarSQL(new object[] { "SELECT * FROM empleados WHERE codigo = @codigo", 42 }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(",", (object[])dataOut));

            int recsOut;
            object parameters = 42, ownerData = "";
            // Count -1 and a single 42 passed as Params, not as an array.
            object records = car.AS_GetRecords("empleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + records);

            car.Dispose();
        }
    }
}
