using System.Collections.Generic;
using CmdLineCommon;

namespace DLibM
{
    class Program
    {
        /// <summary>
        /// esmdlibm.exe: copies the events of one event database into another (see
        /// DLibv2ToDLibv2ImporterEx for the parameters); 0 when they were copied, else 1.
        /// </summary>
        static int Main(string[] args)
        {
            ProgressUtils.Init(args);
            DLibv2ToDLibv2ImporterEx importer = new DLibv2ToDLibv2ImporterEx(new Params(args));
            return importer.Import(new List<FilterLine>()) ? 0 : 1;
        }
    }
}
