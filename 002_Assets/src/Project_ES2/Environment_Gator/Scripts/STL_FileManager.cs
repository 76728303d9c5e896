// Where the legacy Environment Gator keeps its XML library: a folder of the project in the
// editor, the built-in resources in a build.
public class STL_FileManager
{
    private static STL_FileManager _instance;

    public static STL_FileManager Instance
    {
        get { return _instance ?? (_instance = new STL_FileManager()); }
    }

    public bool IsBuild { get; private set; }
    public string XmlFolder { get; private set; }

    public void Initialize(bool isBuild, string xmlFolder)
    {
        IsBuild = isBuild;
        XmlFolder = xmlFolder;
    }
}
