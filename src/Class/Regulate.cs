/*
 * Holds a start address that defaults to 0xF400, a length that defaults to 32, and a list of
 * strings, all of them settable. The list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Walkietalkie.Class
{
    public class Regulate
    {
        private int startadr = 0xF400;

        private int datalenth = 32;

        private List<string>regudata;

        public List<string> Regudata
        {
            get { return regudata; }
            set { regudata = value; }
        }

        public int Datalenth
        {
            get { return datalenth; }
            set { datalenth = value; }
        }

        public int Startadr
        {
            get { return startadr; }
            set { startadr = value; }
        }
    }
}
