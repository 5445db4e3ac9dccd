// Stand-in for Avalonia.Common.MyFTP (not served by any registry): an anonymous FTP client of
// MY_FTP_HOSTNAME, built on the framework's FtpWebRequest.
using System.Net;

namespace Avalonia.Common;

public class MyFTP
{
    public static string MY_FTP_HOSTNAME { get; set; } = "127.0.0.1";

    static FtpWebRequest Request(string strHostname, string strPath, string strMethod)
    {
        FtpWebRequest request = (FtpWebRequest)WebRequest.Create($"ftp://{strHostname}/{strPath}");
        request.Method = strMethod;
        request.Credentials = new NetworkCredential("anonymous", "anonymous@");
        request.Timeout = 5000;
        return request;
    }

    static async Task<string> Send(string strHostname, string strPath, string strMethod)
    {
        using FtpWebResponse response = (FtpWebResponse)await Request(strHostname, strPath, strMethod).GetResponseAsync();
        using StreamReader reader = new StreamReader(response.GetResponseStream());
        return await reader.ReadToEndAsync();
    }

    /// <summary>True when an FTP server answers on the host and lists the folder.</summary>
    public static async Task<bool> IsValidHostname(string strHostname, string strFolder)
    {
        try
        {
            await Send(strHostname, strFolder + "/", WebRequestMethods.Ftp.ListDirectory);
            return true;
        }
        catch (Exception) { return false; }
    }

    public static async Task<bool> DoesFileExist(string strObjectName, string strFolder)
    {
        try
        {
            string listing = await Send(MY_FTP_HOSTNAME, strFolder + "/", WebRequestMethods.Ftp.ListDirectory);
            return listing.Split('\n').Any(l => Path.GetFileName(l.Trim()) == strObjectName);
        }
        catch (Exception) { return false; }
    }

    public static async Task DeleteFile(string strObjectName, string strFolder)
        => await Send(MY_FTP_HOSTNAME, $"{strFolder}/{strObjectName}", WebRequestMethods.Ftp.DeleteFile);

    public static async Task UploadFileAsync(string strFilename, string strObjectName, string strFolder)
    {
        FtpWebRequest request = Request(MY_FTP_HOSTNAME, $"{strFolder}/{strObjectName}", WebRequestMethods.Ftp.UploadFile);
        using (Stream stream = await request.GetRequestStreamAsync())
        using (FileStream file = File.OpenRead(strFilename))
            await file.CopyToAsync(stream);
        using FtpWebResponse response = (FtpWebResponse)await request.GetResponseAsync();
    }
}
