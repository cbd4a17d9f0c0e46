/*
 * Base class for every player test: it starts the delivery server once for the whole run, then
 * before each test puts the scripts' static fields back to their first values and resets the
 * runtime's data folder, GPS, opened links and log. Tests send commands through Do and read the
 * current scene script's fields by name through Text, Active, Rows and Field. The Api, NewUser,
 * NewDriver, NewTrip and Upload helpers set up server data directly over HTTP. Because runtime and
 * script state are static and shared, the assembly turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scripts as a person does in the player (its Shell and the engine stand-in's runtime),
/// against the stand-in server started in-process on a free loopback port.
/// </summary>
public abstract class PlayerTest
{
    protected const string Tower = "Calgary Tower, 101 9 Ave SW, Calgary, AB";
    protected const string CityHall = "City Hall, 800 Macleod Trail SE, Calgary, AB";
    protected const string Zoo = "Calgary Zoo, 210 St George's Dr NE, Calgary, AB";

    /// <summary>
    /// Initialised once, when the first test class is touched, so all tests share one server and
    /// one base address.
    /// </summary>
    protected static readonly string Url = DeliveryServer.Server.Start();
    static readonly HttpClient http = new HttpClient();
    static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

    protected readonly StringWriter Output = new StringWriter();
    protected readonly List<string> Log = new List<string>();
    readonly Player.Shell shell;

    static PlayerTest()
    {
        // Runs each class constructor before reading its fields, so the snapshot records the
        // initialised values and not the defaults. Constants, readonly fields and delegate-typed
        // fields are left out; the values are kept by reference, so an object held in a field goes
        // back as the same object.
        foreach (Type t in typeof(ServiceHelper).Assembly.GetTypes())
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType)) initialStatics[f] = f.GetValue(null);
        }
    }

    protected PlayerTest()
    {
        // The restore comes first, so the server address set next and the fresh data folder are
        // not overwritten by the snapshot.
        foreach (var s in initialStatics) s.Key.SetValue(null, s.Value);
        Player.Shell.UseServer(Url);
        Runtime.Scripts = new[] { typeof(ServiceHelper).Assembly, typeof(UploadAndDownloadCaller).Assembly };
        // A new folder per test keeps files saved by one test out of another's checks.
        Runtime.DataPath = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        Runtime.GpsOn = false;
        Runtime.OpenedUrls.Clear();
        Runtime.LogSink = Log.Add;
        DeliveryServer.Billing.Approves = false;
        shell = new Player.Shell(Output);
    }

    /// <summary>Player commands, one a line; false once the program has ended.</summary>
    protected bool Do(params string[] lines)
    {
        bool running = true;
        // Only the last line's result is returned, so a program that ends mid-list still reports
        // false; with no lines the result is true.
        foreach (string line in lines) running = shell.Run(line);
        return running;
    }

    protected static string Scene { get { return Runtime.SceneName; } }
    /// <summary>The hours in which fares and shipping triple.</summary>
    protected static bool Night { get { return DateTime.Now.Hour > 20 || DateTime.Now.Hour < 8; } }
    protected static T Field<T>(string name) { return (T)Runtime.Scene.GetType().GetField(name).GetValue(Runtime.Scene); }

    /// <summary>The text a field of the scene's script shows.</summary>
    protected static string Text(string name)
    {
        object v = Runtime.Scene.GetType().GetField(name).GetValue(Runtime.Scene);
        // The field must hold an InputField, a Text, or a GameObject with a Text; any other type
        // fails the cast, and an unknown or non-public name fails because GetField returns null.
        return v is InputField f ? f.text : v is Text t ? t.text : ((GameObject)v).GetComponent<Text>().text;
    }

    protected static bool Active(string name)
    {
        object v = Runtime.Scene.GetType().GetField(name).GetValue(Runtime.Scene);
        // Uses activeSelf, so an object switched on under a hidden parent still counts as active.
        return v is GameObject go ? go.activeSelf : ((Component)v).gameObject.activeSelf;
    }

    protected static List<GameObject> Rows(string panel)
    {
        GameObject p = Field<GameObject>(panel);
        return Enumerable.Range(0, p.transform.childCount).Select(i => p.transform.GetChild(i).gameObject).ToList();
    }

    /// <summary>A call to the delivery web service, as the screens outside this part make them.</summary>
    protected static JSONNode Api(string call) { return JSON.Parse(http.GetStringAsync(Url + "api/Account/" + call.Replace(" ", "%20")).Result); }

    /// <summary>The delivery web service stops answering (a refused connection), until ServiceUp.</summary>
    protected static void ServiceDown() { ServiceHelper.ServiceUrl = "http://127.0.0.1:9/api/Account/"; }
    protected static void ServiceUp() { Player.Shell.UseServer(Url); }

    protected static string NewEmail() { return "u" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.example"; }

    protected static long NewUser(string email, string first = "Ann", string password = "secret1")
    {
        return Api("GetInserUpdateUser?mod=1&userName=" + Uri.EscapeDataString(email) + "&password=" + password + "&firstName=" + first + "&lastName=Lee&phone=4035550123")["ID"].AsInt;
    }

    protected static long NewDriver(long userID)
    {
        return Api("GetInsertUpdateDriver?mod=1&userID=" + userID + "&driverStatusID=1&dateOfBirth=1990-02-03&driverLicense=AB123&carType=Car&carYear=2019")["ID"].AsInt;
    }

    protected static long NewTrip(long userID, string from = Tower, string to = CityHall, string fare = "12.5")
    {
        // Two calls: the first creates the trip from the two places and returns its ID, the second
        // attaches the user, status, description and fare to that ID.
        long trip = Api("GetCreateTrip?mode=1&startPoint=" + from + "&endPoint=" + to + "&distance=2")["TripID"].AsInt;
        Api("GetCreateTrip?mode=2&tripID=" + trip + "&userID=" + userID + "&tripStatusID=1&goodDescription=A box&estimatedFare=" + fare + "&Cartype=car");
        return trip;
    }

    /// <summary>A site file, as the screens outside this part upload them.</summary>
    protected static void Upload(string path, string fileName, byte[] data)
    {
        MultipartFormDataContent form = new MultipartFormDataContent { { new StringContent(path), "path" }, { new ByteArrayContent(data), "file", fileName } };
        // A non-success status throws, so a failed upload fails the test at setup rather than
        // later.
        http.PostAsync(Url + "api/Account/Upload", form).Result.EnsureSuccessStatusCode();
    }

    protected static byte[] Picture(int width, int height)
    {
        Texture2D t = new Texture2D(width, height);
        return t.EncodeToPNG();
    }
}
