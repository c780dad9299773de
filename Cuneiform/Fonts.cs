namespace Cuneiform
{
    /// <summary>
    /// Immutable record: the constructor sets each value, and the read-only properties only expose
    /// it.
    /// </summary>
    class Fonts
    {
        private string name;
        private int pitch;
        private int index;

        /// <summary>
        /// Stores the arguments unchecked, so a null name or negative numbers pass through as
        /// given.
        /// </summary>
        public Fonts(string name, int pitch, int index)
        {
            this.name = name;
            this.pitch = pitch;
            this.index = index;
        }

        public string Name { get { return name; } }
        public int Pitch { get { return pitch; } }
        public int Index { get { return index; } }
    }
}
