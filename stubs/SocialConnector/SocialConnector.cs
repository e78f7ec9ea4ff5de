// Stand-in for the SocialConnector share plug-in: prints what would be shared.
namespace SocialConnector {
  public static class SocialConnector {
    public static void Share(string text, string url, string imagePath) => System.Console.WriteLine("Share: " + text + " " + url + " " + imagePath);
  }
}
