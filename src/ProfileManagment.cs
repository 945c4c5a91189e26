using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

//***********************************************************************
// ProfileManagment
// Singleton that loads and saves the player's profile and talks to the
// ranks service named in the settings file.
//***********************************************************************
public class ProfileManagment : MonoBehaviour
{
    private const string kProfileFile = "profile.txt";
    private const string kSettingsFile = "settings.txt";

    private static ProfileManagment _instance;

    private string _ranksURL;

    public string VersionCheck { get; set; }
    public string TimeResult { get; set; }
    public string ExpResult { get; set; }
    public string InternetMessage { get; set; }
    public bool WaitingForInet { get; set; }

    public bool UseLANServer { get; set; }
    public string LANIPAddress { get; set; }

    private ProfileManagment()
    {
    }

    private void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(_instance);

        VersionCheck = string.Empty;
        TimeResult = string.Empty;
        ExpResult = string.Empty;
        InternetMessage = string.Empty;

        LoadSettings();
        LoadUserProfile();
    }

    public static ProfileManagment Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("ProfileManagment").AddComponent<ProfileManagment>();
            }
            return _instance;
        }
    }

    public void Instantiate()
    {
    }

    private void LoadSettings()
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, kSettingsFile)))
        {
            string[] pair = line.Split(new[] { '=' }, 2);
            if (pair.Length == 2)
            {
                settings[pair[0].Trim()] = pair[1].Trim();
            }
        }

        _ranksURL = settings["RanksURL"];
        UseLANServer = bool.Parse(settings["UseLANServer"]);
        LANIPAddress = settings["LANIPAddress"];
    }

    private void LoadUserProfile()
    {
        string path = Path.Combine(Application.persistentDataPath, kProfileFile);
        if (!File.Exists(path))
        {
            Gamedata.Instance.InputUsername = true;
            return;
        }

        string[] lines = File.ReadAllLines(path);
        Gamedata.Instance.Username = lines[0];
        Gamedata.Instance.BestTime = int.Parse(lines[1]);
        Gamedata.Instance.CurrentExperience = int.Parse(lines[2]);
    }

    public void SaveUserProfile()
    {
        File.WriteAllLines(Path.Combine(Application.persistentDataPath, kProfileFile), new[]
        {
            Gamedata.Instance.Username,
            Gamedata.Instance.BestTime.ToString(),
            Gamedata.Instance.CurrentExperience.ToString()
        });
    }

    #region Internet
    public IEnumerator CheckVersion()
    {
        WaitingForInet = true;
        InternetMessage = "checking version";
        WWW www = new WWW(_ranksURL + "version?v=" + Gamedata.kVersion);
        yield return www;
        WaitingForInet = false;

        if (!Failed(www))
        {
            VersionCheck = www.text.Trim();
            InternetMessage = string.Empty;
        }
    }

    public IEnumerator GetAllResults()
    {
        WaitingForInet = true;
        InternetMessage = "loading ranks";
        WWW byTime = new WWW(_ranksURL + "ranks?order=time");
        WWW byExperience = new WWW(_ranksURL + "ranks?order=exp");
        yield return byTime;
        yield return byExperience;
        WaitingForInet = false;

        if (!Failed(byTime) && !Failed(byExperience))
        {
            TimeResult = byTime.text;
            ExpResult = byExperience.text;
            InternetMessage = "ranks loaded";
        }
    }

    public IEnumerator PostResult(string name, int time, int exp)
    {
        WaitingForInet = true;
        InternetMessage = "uploading profile";
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("time", time.ToString());
        form.AddField("exp", exp.ToString());
        WWW www = new WWW(_ranksURL + "upload", form);
        yield return www;
        WaitingForInet = false;

        if (!Failed(www))
        {
            IEnumerator reload = GetAllResults();
            while (reload.MoveNext())
            {
                yield return reload.Current;
            }
            if (InternetMessage == "ranks loaded")
            {
                InternetMessage = "profile uploaded";
            }
        }
    }

    private bool Failed(WWW www)
    {
        if (www.error == null)
        {
            return false;
        }
        InternetMessage = "no connection to the ranks server (" + www.error + ")";
        return true;
    }
    #endregion
}
