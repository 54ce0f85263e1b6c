namespace Default
{
    /// <summary>
    /// An int kept in memory XOR-ed with a random key, so memory scanners do not find the plain value.
    /// </summary>
    public class SInt
    {
        private static readonly System.Random random = new System.Random();
        private int key;
        private int stored;

        public SInt(int value)
        {
            Value = value;
        }

        public int Value
        {
            get { return stored ^ key; }
            set
            {
                key = random.Next(1, int.MaxValue);
                stored = value ^ key;
            }
        }
    }
}
