/*
 * Shares either a screenshot or plain text through NativeShare, each with a localized title and a
 * message ending in the app name and store link. The screenshot goes to a random file name under
 * persistentDataPath, and sharing waits until that file exists.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class SharingManager : Singleton<SharingManager>
{
    private string sShotName = string.Empty;
    private string sShotPath = string.Empty;

    private string appName = "INVERTIBLES";

    [HideInInspector]
    public string appLink = "https://play.google.com/store/apps/details?id=";

    protected override void Awake()
    {
        base.Awake();
        appLink += "com.BraroVan.Invertibles";

        GenerateRandomName();
    }

    private void GenerateRandomName()
    {
        // Integer Random.Range excludes its maximum, so the number runs from 100000 to 999998.
        sShotName = "shot" + UnityEngine.Random.Range(100000, 999999) + ".png";
        sShotPath = Path.Combine(Application.persistentDataPath, sShotName);
    }

    public string TakeScreenshot()
    {
        // Deletes the previous capture before picking a new name, so old shots don't pile up.
        if (File.Exists(sShotPath)) File.Delete(sShotPath);

        GenerateRandomName();

        // The file is not yet written when this returns, which is why ShareScreenShot_Int waits on
        // ScreenShotReady.
        ScreenCapture.CaptureScreenshot(sShotName);
        return sShotPath;
    }

    bool ScreenShotReady()
    {
        return File.Exists(sShotPath);
    }

    public void ShareScreenshot()
    {
        // Started by name, so this string must match the coroutine's method name.
        StartCoroutine("ShareScreenShot_Int");
    }

    IEnumerator ShareScreenShot_Int()
    {
        string screenshot = TakeScreenshot();

        NativeShare nShare = new NativeShare().SetSubject(appName);
        nShare.SetTitle(Singleton<LocalizationManager>.Instance.GetString("sharescreenshottitle"));
        nShare.SetText(Singleton<LocalizationManager>.Instance.GetString("sharescreenshottext") + " " + appName + ": " + appLink);

        yield return new WaitUntil(ScreenShotReady);

        nShare.AddFile(screenshot);

        nShare.Share();
    }

    public void ShareText()
    {
        NativeShare nShare = new NativeShare().SetSubject(appName);
        nShare.SetTitle(Singleton<LocalizationManager>.Instance.GetString("sharetexttitle"));

        nShare.SetText(Singleton<LocalizationManager>.Instance.GetString("sharetexttext") + " " + appName + ": " + appLink);
        
        nShare.Share();
    }
}
