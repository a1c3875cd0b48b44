/*
 * Collects game events in memory and writes them to CSV. Awake makes this the static instance,
 * copies the comma substitute to a static field and creates a logs folder under the data path. Log
 * refuses entries until sessionIDSet is true, then buffers a LogObject stamped with UTC time and
 * the loaded scene's name. SaveAllDataToCSV appends that buffer to logs/<sessionID>.csv. Pulses
 * registered with AddPulse log their event name from Update on a fixed interval, and static
 * helpers format timestamps and convert epoch seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using OpenCvSharp;
using Newtonsoft.Json;
using ICSharpCode.SharpZipLib.Zip;

public class LogObject
{
    public string sessionID;

    public string userName;

    public string timeStamp;

    public string eventName;

    public string eventData;

	public string EFModule;

    /// <summary>
    /// Every field starts as an empty string rather than null.
    /// </summary>
    public LogObject() // Constructs the object
    {
        sessionID = string.Empty;

        userName = string.Empty;

        timeStamp = string.Empty;

        eventData = string.Empty;
		
		eventName = string.Empty;
		
		EFModule = string.Empty;
    }
}

public class WELVEVELData : MonoBehaviour {
    /// <summary>
    /// A repeating log entry; lastPulse holds the Time.time of its last firing.
    /// </summary>
    [Serializable]
    public class LoggedPulse
    {
        public string eventName;
        public string eventDataCallbackFunction;
        public float timeBetweenPulses;
        public float lastPulse;
    }

    public static WELVEVELData instance;
    public string machineID;
    public string sessionID;
    public string timeStamp;
    public string _logDump;
    List<LogObject> myLogs;
    public bool sessionIDSet = false;
    /// <summary>
    /// Substitute written in place of commas in logged text; Awake copies it to the static field
    /// that EncodeCSV and DecodeCSV read.
    /// </summary>
    public string _commaEscapeString = "‚";
    public static string commaEscapeString;
    public ArrayList loggedPulses;
    private JsonSerializer _JSONSerializer = new JsonSerializer();
    public static DateTime customEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	void Awake()
	{
        instance = this;
        commaEscapeString = _commaEscapeString;
        loggedPulses = new ArrayList();
        if (machineID == null || machineID == string.Empty)
            machineID = SystemInfo.deviceUniqueIdentifier;

        myLogs = new List<LogObject>();
		
		DirectoryInfo dir = new DirectoryInfo(Application.dataPath + "/logs");
        if (!dir.Exists)
        {
            dir.Create();
            Debug.Log("Created directory");
        }

        // Logging stays off until a caller sets sessionIDSet, and the session ID starts as "0".
        sessionID = "0";
	}

	void Start()
	{
	}

    public string GetWebLog()
    {
        return _logDump;
    }
    public void NukeWebLog()
    {
        _logDump = string.Empty;
    }

	void Update()
	{
        if ( sessionID == null || !sessionIDSet)
		{
			return;
		}

        timeStamp = WELVEVELData.GetTimeStamp();

        // Pulses start counting at AddPulse. One with interval 1 first logs about a second later
        // and then about once a second, always with empty event data.
        foreach (LoggedPulse pulse in loggedPulses)
        {
            if (Time.time - pulse.lastPulse > pulse.timeBetweenPulses)
            {
                pulse.lastPulse = Time.time;
                Log(pulse.eventName, string.Empty);
            }
        }
	}

	public bool Log(string eventName, string eventData)
	{
		// Records the literal string "null" as the user name.
		return Log("null", eventName, eventData);
	}

    void LogJSON(List<LogObject> logs)
    {
        string json = string.Empty;

        // Overwrites test.json in the persistent data path with the whole list.
        using (StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/test.json"))
        using (JsonWriter writer = new JsonTextWriter(sw))
        {
            json = JsonConvert.SerializeObject(logs);

            _JSONSerializer.Serialize(writer, logs);
        }
    }
    
    public bool SaveAllDataToCSV()
    {
        string line = string.Empty;
        // Every line uses the sessionID stored on its entry, and timeStamp is written unescaped.
        foreach (LogObject lo in myLogs)
        {
            // The columns are sessionID, userName, timeStamp, eventName, eventData and EFModule.
            // An empty buffer appends an empty string, which still creates the file if it is
            // missing.
            line += lo.sessionID;
            line += ",";
            line += EncodeCSV(lo.userName);
            line += ",";
            line += lo.timeStamp;
            line += ",";
            line += EncodeCSV(lo.eventName);
            line += ",";
            line += EncodeCSV(lo.eventData);
            line += ",";
			line += EncodeCSV(lo.EFModule);
			line += System.Environment.NewLine;
		}

		// Appends the entries logged since the last save, then clears them so none is written twice.
		File.AppendAllText(Application.dataPath + "/logs/" + sessionID + ".csv", line);
		myLogs.Clear();
		return true;
    }
    public bool Log(string userName, string eventName, string eventData)
    {
        if (!sessionIDSet)
        {
            Debug.Log("ERROR: TRYING TO LOG, BUT NO SESSION ID SET.");
            return false;
        }
        LogObject lo = new LogObject();

        lo.sessionID = sessionID;
		
		lo.userName = userName;

        lo.timeStamp = WELVEVELData.GetTimeStamp();

		lo.eventData = eventData;

		lo.eventName = eventName;
		
		lo.EFModule = Application.loadedLevelName;

		myLogs.Add(lo);

        return true;
    }

    public string GetFileTimeStamp()
    {
        DateTime t = DateTime.UtcNow;
        string outString = string.Empty;
        // Parts are joined by underscores without zero-padding, so 5 minutes appears as 5, not 05.
        outString += t.Year;
        outString += "_";
        outString += t.Month;
        outString += "_";
        outString += t.Day;
        outString += "_";
        outString += t.Hour;
        outString += "_";
        outString += t.Minute;
        outString += "_";
        outString += t.Second;
        outString += "_";
        outString += t.Millisecond;

        return outString;
    }
    public static string EncodeCSV(string data)
    {
        // Only commas are substituted; quotes and line breaks pass through unchanged.
        return data.Replace(",", commaEscapeString);
    }
    public static string DecodeCSV(string data)
    {
        return data.Replace(commaEscapeString, ",");
    }
    public void CreateFile()
    {
        if (!Directory.Exists("C:/WELVEVELData/"))
            Directory.CreateDirectory("C:/WELVEVELData/");
        if (!Directory.Exists("C:/WELVEVELData/ElectricFields/"))
            Directory.CreateDirectory("C:/WELVEVELData/ElectricFields/");

        // An empty file is created only when none exists, so an existing session file is kept.
        // This folder is separate from the logs folder that SaveAllDataToCSV writes.
        if (!File.Exists("C:/WELVEVELData/ElectricFields/" + sessionID + ".csv"))
        {
            File.WriteAllText("C:/WELVEVELData/ElectricFields/" + sessionID + ".csv", string.Empty);
        }
    }

    public static string GenerateGUID()
    {
        // Relies on instance, set in Awake, for the machine ID.
        return WELVEVELData.GetTimeStamp() + "." + instance.machineID;
    }

    public static string GetTimeStamp()
    {
        return WELVEVELData.GetTimeStamp(DateTime.UtcNow);
    }

    public static string GetTimeStamp(DateTime time)
    {
        // Dot-separated parts of the given time without padding, so 7 milliseconds appear as 7.
        string outString = string.Empty;
        outString += time.Year;
        outString += ".";
        outString += time.Month;
        outString += ".";
        outString += time.Day;
        outString += ".";
        outString += time.Hour;
        outString += ".";
        outString += time.Minute;
        outString += ".";
        outString += time.Second;
        outString += ".";
        outString += time.Millisecond;

        return outString;
    }

    public static DateTime ConvertFromEpochTimestamp(long timestamp)
    {
        // Adds the seconds to customEpoch, so 86400 gives one day after it.
        return WELVEVELData.customEpoch.AddSeconds(timestamp);
    }
    /// <summary>
    /// Returns whole seconds from the epoch, as ConvertFromEpochTimestamp reads them.
    /// </summary>
    public static double ConvertToEpochTimestamp(DateTime date)
    {
        return System.Math.Floor((date.ToUniversalTime() - customEpoch).TotalSeconds);
    }
    public void AddPulse(string eventName)
    {
        // Defaults to a one-second interval and no callback name.
        AddPulse(eventName, null, 1);
    }
    public void AddPulse(string eventName, string eventDataCallbackFunction)
    {
        AddPulse(eventName, eventDataCallbackFunction, 1);
    }
    public void AddPulse(string eventName, int timeBetweenPulses)
    {
        AddPulse(eventName, null, timeBetweenPulses);
    }
    public void AddPulse(string eventName, string eventDataCallbackFunction, float timeBetweenPulses)
    {
        LoggedPulse newPulse = new LoggedPulse();
        newPulse.eventName = eventName;
        newPulse.eventDataCallbackFunction = eventDataCallbackFunction;
        newPulse.lastPulse = Time.time;
        newPulse.timeBetweenPulses = timeBetweenPulses;
        loggedPulses.Add(newPulse);
    }
    public void RemovePulse(string eventName)
    {
        // Walks backwards so RemoveAt never shifts an entry that has not been checked yet; every
        // pulse with the given name is removed.
        for (int i = loggedPulses.Count - 1; i >= 0; i--)
        {
            LoggedPulse pulse = (LoggedPulse)loggedPulses[i];
            if (pulse.eventName == eventName)
            {
                loggedPulses.RemoveAt(i);
            }
        }
    }

}
