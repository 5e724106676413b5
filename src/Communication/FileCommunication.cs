namespace Frigg.Communication;

public class FileCommunication
{
    /// <summary>
    /// Saves the upload under the contract folder when contrat is true, else under the photo
    /// folder, in a sub-folder named by the id, under the upload's own file name. Returns the saved
    /// file's path.
    /// </summary>
    public static string saveFile(IFormFile file, int id, bool contrat)
    {
        string root = contrat ? Configuration.Configuration.getPathContrat() : Configuration.Configuration.getPathPhoto();
        string folder = Path.Combine(root, id.ToString());
        Directory.CreateDirectory(folder);

        string path = Path.Combine(folder, Path.GetFileName(file.FileName));
        using (FileStream stream = new FileStream(path, FileMode.Create))
        {
            file.CopyTo(stream);
        }

        return path;
    }
}
