/*
 * Holds fixed byte arrays and single byte values, each behind a read-write property, with no logic
 * of its own. The arrays are named in three numbered pairs, and each pair has a plain array and a
 * matching "re" array.
 */
namespace Walkietalkie.Class
{
    public class Agreement
    {
        /// <summary>
        /// Each getter returns the stored array itself. A caller that changes an element through a
        /// property therefore changes the sequence that every later reader of this instance sees.
        /// </summary>
        private byte[] firstconn = { 0x02, 0x50, 0x52, 0x4F, 0x47, 0x52, 0x41, 0x4D };
        private byte[] firstconnre = { 0x06 };

        private byte[] secondconn = { 0x02 };
        private byte[] secondconnre = { 0x53, 0x4D, 0x40, 0x35, 0x35, 0x38, 0xFF, 0xFF };

        private byte[] thridconn = { 0x06 };
        private byte[] thridconnre = { 0x06 };

        /// <summary>
        /// These four are bytes, so their getters hand out copies. Changing one of these values
        /// takes the setter.
        /// </summary>
        private byte regponse = 0x06;
        private byte readhead = 0x52;
        private byte writehead = 0x57;
        private byte exitconn = 0x62;

        public byte[] Firstconn
        {
            get { return firstconn; }
            set { firstconn = value; }
        }

        public byte[] Firstconnre
        {
            get { return firstconnre; }
            set { firstconnre = value; }
        }

        public byte[] Secondconn
        {
            get { return secondconn; }
            set { secondconn = value; }
        }

        public byte[] Secondconnre
        {
            get { return secondconnre; }
            set { secondconnre = value; }
        }

        public byte[] Thridconn
        {
            get { return thridconn; }
            set { thridconn = value; }
        }

        public byte[] Thridconnre
        {
            get { return thridconnre; }
            set { thridconnre = value; }
        }

        public byte Regponse
        {
            get { return regponse; }
            set { regponse = value; }
        }

        public byte Readhead
        {
            get { return readhead; }
            set { readhead = value; }
        }

        public byte Writehead
        {
            get { return writehead; }
            set { writehead = value; }
        }

        public byte Exitconn
        {
            get { return exitconn; }
            set { exitconn = value; }
        }
    }
}
