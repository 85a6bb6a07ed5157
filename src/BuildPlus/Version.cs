namespace BuildPlus
{
    /// <summary>
    /// One version of the build, shown as "major.minor.build".
    /// </summary>
    [System.Serializable]
    public class Version : XmlSerializableData<Version>
    {
        public int major;
        public int minor;
        public int build;

        public override string ToString()
        {
            return major + "." + minor + "." + build;
        }
    }
}
