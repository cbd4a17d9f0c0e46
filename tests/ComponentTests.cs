/*
 * Drives three scene scripts by player commands: a transfer component that uploads and downloads
 * site files, a colour changer for a light or a mesh, and the quit button. Each test loads a
 * scene, sends clicks whose space-separated words become the method's arguments, then reads the
 * scene script's fields through the base class helpers.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 26 to 28: the components other scripts carry, and quitting.</summary>
public class ComponentTests : PlayerTest
{
    /// <summary>
    /// The file a download kept on disk should land in: a fixed folder inside this test's data
    /// folder, which the base constructor makes new for each test.
    /// </summary>
    static string Saved(string name) { return Path.Combine(Runtime.DataPath, "Easy Download", name); }

    [Fact]
    public void UploadThenDownloadToMemoryAndToDisk()
    {
        // A unique temporary name, so the file uploaded from disk can never meet one from another
        // run.
        string source = Path.Combine(Path.GetTempPath(), "upload-" + System.Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(source, "from a file");
        Do("scene UploadAndDownloadCaller", "click UploadBytes " + Url + "api/Account/Upload Images/Docs note.txt hello");
        Assert.Equal("{\"success\":1}", Text("uploaded"));
        Do("click UploadFile " + Url + "api/Account/Upload Images/Docs " + source);
        Do("click Download " + Url + "Images/Docs/note.txt false");
        Assert.Equal("5 bytes: hello", Text("downloaded"));
        // With the false flag the five bytes stay in memory only, so nothing is reported saved.
        Assert.Equal("", Text("saved"));
        Do("click Download " + Url + "Images/Docs/" + Path.GetFileName(source) + " true");
        Assert.Equal("11 bytes: from a file", Text("downloaded"));
        // With true the 11 bytes of the second file are also written into the download folder,
        // with the same text on disk.
        Assert.Equal(Saved(Path.GetFileName(source)), Text("saved"));
        Assert.Equal("from a file", File.ReadAllText(Saved(Path.GetFileName(source))));
    }

    [Fact]
    public void ASecondTransferIsRefusedAndANameLeavingTheFolderIsNotSaved()
    {
        Upload("Images/Docs", "..%2Fescape.txt", System.Text.Encoding.UTF8.GetBytes("out"));
        Do("scene UploadAndDownloadCaller");
        UploadAndDownload transfer = Runtime.SceneObject.GetComponent<UploadAndDownload>();
        // Called directly rather than through Do, so this download is still running when the
        // upload is asked for; Settle then lets it finish before the next command.
        transfer.Download(Url + "Images/Docs/note.txt", false, false);
        transfer.UploadBytes(Url + "api/Account/Upload", "Images/Docs", "b.txt", new byte[1]);
        Assert.Equal("Another downloading is in progress.", Text("error"));
        Runtime.Settle();

        Do("click Download " + Url + "Images/Docs/..%2Fescape.txt true");
        Assert.Equal("3 bytes: out", Text("downloaded"));
        Assert.Equal("File Not Saved. Invalid file name: ../escape.txt", Text("error"));
        // The name arrives as ../escape.txt, which from the download folder would reach the data
        // folder itself; the bytes still arrive in memory, but no file is written there.
        Assert.False(File.Exists(Path.Combine(Runtime.DataPath, "escape.txt")));
    }

    [Fact]
    public void ChangeColorSetsAChannelAndAClickGivesARandomColour()
    {
        Do("scene ChangeColor", "click SetRed 0.25", "click SetBlue 0.5");
        Light light = Runtime.SceneObject.GetComponents<Light>().Single();
        Assert.Equal(new Color(0.25f, 1, 0.5f, 1), light.color);
        Do("click OnPointerClick");
        Assert.NotEqual(new Color(0.25f, 1, 0.5f, 1), light.color);
        Assert.Equal(1, light.color.a);

        Do("scene ChangeColor");
        // With a renderer present, the channel goes to its material, and the object is expected to
        // carry no Light.
        MeshRenderer renderer = Runtime.SceneObject.AddComponent<MeshRenderer>();
        Do("click SetGreen 0.75");
        Assert.Equal(new Color(1, 0.75f, 1, 1), renderer.material.color);
        Assert.Empty(Runtime.SceneObject.GetComponents<Light>());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Assert.True(Do("scene ApplicationManager"));
        Assert.False(Do("click Quit"));
        // Carriage returns are removed so the check holds with either line ending.
        Assert.EndsWith("quit\n", Output.ToString().Replace("\r", ""));
    }
}
