// Stand-in for the Anti-Cheat Toolkit's ObscuredInt: the int is kept masked in memory and converts
// both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        static int s_key = 0x5F3A_91C7;
        readonly int m_hidden;

        ObscuredInt(int value)
        {
            m_hidden = value ^ s_key;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.m_hidden ^ s_key;
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }
}
