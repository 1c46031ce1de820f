namespace Libraries.Models
{
    /// <summary>
    /// An organizational unit of the directory: its shown name and its LDAP path (empty for all).
    /// </summary>
    public class OrganizationUnitData
    {
        public OrganizationUnitData(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
