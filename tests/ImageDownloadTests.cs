using System;
using System.IO;
using Xunit;

public class ImageDownloadTests
{
    [Fact]
    public void QueuedImagesAreStoredUnlessMissingOrInLowBandwidthMode()
    {
        var served = Play.NewDataFolder();
        var jpg = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
        File.WriteAllBytes(Path.Combine(served, "alps.jpg"), jpg);
        using (var server = new Play.FileServer(served))
        {
            Environment.SetEnvironmentVariable("IMAGES_URL", server.Url);
            try
            {
                using (var game = LocalGame.InMainMenu())
                {
                    game.Run("click OptionsButton", "wait 1", "toggle BandwidthToggle", "wait 0.1");
                    GameManager.ExternalAssets.Clear();
                    GameManager.ImagesToDownload.AddRange(new[] { "alps", "missing" });
                    game.Run("wait 3");
                    Assert.Equal(new[] { "alps", "missing" }, GameManager.ImagesToDownload);
                    Assert.Empty(GameManager.ExternalAssets);

                    game.Run("toggle BandwidthToggle", "wait 3");
                    Assert.Empty(GameManager.ImagesToDownload);
                    Assert.Equal(new[] { "alps" }, GameManager.ExternalAssets.Keys);
                    Assert.Equal(jpg, GameManager.ExternalAssets["alps"].EncodeToJPG());
                    Assert.Equal(jpg, File.ReadAllBytes(Path.Combine(game.DataFolder, "images", "alps.jpg")));
                    Assert.False(File.Exists(Path.Combine(game.DataFolder, "images", "missing.jpg")));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("IMAGES_URL", null);
            }
        }
    }
}
