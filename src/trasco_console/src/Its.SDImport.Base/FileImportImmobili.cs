/*
 * Holds the paths of the four input files of a property import, each with an error list that stays
 * null until its first error.
 */
using System.Collections.Generic;

namespace Its.SDImport.Base.Serv_UtilitySD
{
    public class FileImportImmobili
    {
        public class InfoFile
        {
            public string FileName { get; set; }
            public List<string> Errors { get; set; }
        }

        public InfoFile FileNameFab { get; set; }
        public InfoFile FileNamePosFab { get; set; }
        public InfoFile FileNameTer { get; set; }
        public InfoFile FileNamePosTer { get; set; }
    }
}
