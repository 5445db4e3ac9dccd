// Stand-in for Avalonia.Common.Licensor, the client of the licence and trial server. It always
// refuses: the server answers, holds no licence key, stores nothing and lists every trial as
// used up (three launches). Nothing may make it accept.
namespace Avalonia.Common;

public static class Licensor
{
    public enum WhichAWSAccount { ION, norbeto, LorbeTroAccount, Experimental }

    public class BucketList
    {
        public List<string> contents = new List<string>();
    }

    public static string AssociatedSerialNumber { get; set; } = "";
    public static string AssociatedLicenseKey { get; set; } = "";

    public static bool CanConnectToInternet() => true;

    public static Task<bool> CanAccessAmazonS3(WhichAWSAccount eWhichAccount) => Task.FromResult(true);

    public static Task<bool> GetObject(WhichAWSAccount eWhichAccount, string strFolder, string strKey) => Task.FromResult(false);

    public static Task<bool> IsDeactivated(WhichAWSAccount eWhichAccount, string strKey) => Task.FromResult(false);

    public static Task CreateObject(WhichAWSAccount eWhichAccount, string strFolder, string strKey) => Task.CompletedTask;

    public static Task<BucketList> ListBucketContentsAsync(WhichAWSAccount eWhichAccount, string strFolder, string strSerialNumber)
    {
        BucketList bucketList = new BucketList();
        for (int i = 1; i <= 3; i++) bucketList.contents.Add($"{strSerialNumber}.{i}");
        return Task.FromResult(bucketList);
    }
}
