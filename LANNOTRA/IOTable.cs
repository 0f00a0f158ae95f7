/*
 * Keeps eight short ids and types per slot, and shows a byte code as its Var.gsRangeCode entry.
 */
namespace LANNOTRA
{
    public class SlotIO
    { 
        public short[] id = new short[8];
        public short[] type = new short[8];
    }

    public class TypeCodeTable
    {
        public byte _type;

        public TypeCodeTable(byte type)
        {
            _type = type;
        }

        public override string ToString()
        {
            // The raw byte is used directly as the lookup key.
            return Var.gsRangeCode[_type];
        }
    }
}
