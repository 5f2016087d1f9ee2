/*
 * Asks the server for the latest app versions and, once a user exists, compares the one for this
 * platform with the installed version to set NewVersion. When no app update is pending, it also
 * refreshes the localization file if the server's copy is newer or the local one is missing. It
 * starts the powers download when a URL is given. CheckVersion retries every five seconds until a
 * reply with both platform versions arrives, and Checked records that it did.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class VersionChecker : MonoBehaviour
{

    public static bool NewVersion = false;
    public static IEnumerator CheckVersion()
    {
        Checked = false;
        NewVersion=false;
        while (!Checked)
        {
            while (User.Current == null)
            {
                yield return new WaitForSeconds(5);
            }
            Request req = new Request();
            yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.VersionCheck(req));

            if (req.error == RequestError.Success)
            {
                if (req.json.ContainsKey("ios") && req.json.ContainsKey("android"))
                {
                    Checked = true;
                    var ver_ios = new System.Version(req.json["ios"].ToString());
                    var ver_and = new System.Version(req.json["android"].ToString());

                    // Every platform other than Android, the editor included, uses the iOS
                    // version.
                    var cur = ver_ios;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        cur = ver_and;
                    }

                    // System.Version compares part by part, so 1.2.10 counts as newer than 1.2.9.
                    NewVersion = cur > User.version;

                    if (NewVersion == false && req.json.ContainsKey("language_version"))
                    {
                        var ver = new System.Version(req.json["language_version"] as string);

                        // A missing local file forces a download even when the version isn't
                        // newer.
                        if (ver > User.langVersion || !File.Exists(Localization.LocalizationPath))
                            ServerAPI.Instance.StartCoroutine(DownloadVersion(ver, req.json["language_file_url"] as string));
                    }

                    if(req.json.ContainsKey("power_file_url"))
                    {
                        ServerAPI.Instance.StartCoroutine(PowerManager.DownloadPowers(req.json["power_file_url"] as string));
                    }
                    yield break;
                }
            }
            else if (req.error != RequestError.Unauthorized)
            {
                Debug.Log(req.output);
            }

            // Also reached after a success reply that lacks either platform key, which is then
            // retried as well.
            yield return new WaitForSeconds(5);
        }
    }

    public static IEnumerator DownloadVersion(System.Version newVersion, string url)
    {
        var dwn = new WWW(url);

        while (!dwn.isDone)
        {
            yield return null;
        }

        if (string.IsNullOrEmpty(dwn.error))
        {
            bool wrote = false;
            try
            {
                // The file is written before it is parsed, so a failing parse leaves it on disk
                // while langVersion keeps its old value, and later checks see the server version
                // as newer again.
                File.WriteAllBytes(Localization.LocalizationPath, dwn.bytes);
                wrote = true;
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            if (wrote)
            {
                if (Localization.LoadCSV(dwn.bytes))
                {
                    Debug.Log("Localization file updated!");
                    User.langVersion = newVersion;
                    User.SaveVersion(true);
                }
                else
                {
                    Debug.LogError("Localization file update failed!");
                }
            }

        }
        else
        {
            Debug.LogError("Counldn't download language file:" + dwn.error);
        }
    }

    public static void DownloadResource(System.Version newVersion)
    {
        var dwn = Resources.Load<TextAsset>("Localization");
        if (dwn != null)
        {
            var bytes = dwn.bytes;
            // Here the bytes are parsed first and written only if parsing succeeds.
            if (Localization.LoadCSV(bytes))
            {
                File.WriteAllBytes(Localization.LocalizationPath, bytes);

                DebugEx.Log("Localization file updated!", newVersion);
                User.langVersion = newVersion;
                User.SaveVersion(true);
            }
            else
            {
                Debug.LogError("Localization file update failed!");
            }
        }
        else
        {
            Debug.LogError("Counldn't load language file");
        }
    }


    public static bool Checked = false;
}
