// Stand-in for the vendor's module database creator (moduledbcreator.exe): it does not create a
// database, it prints the request that it was given: "dll,sharedDatabase,localDatabase,provider".
using System;

namespace ModuleDbCreator
{
    static class Program
    {
        static int Main(string[] args)
        {
            string[] request = string.Join(" ", args).Split(',');
            if (request.Length != 4)
            {
                Console.WriteLine("moduledbcreator: expected dll,sharedDatabase,localDatabase,provider; got: " + string.Join(" ", args));
                return 1;
            }
            Console.WriteLine("moduledbcreator: create the database of module {0} on shared database {1}, local database {2}, provider {3}",
                request[0], request[1], request[2], request[3]);
            return 0;
        }
    }
}
