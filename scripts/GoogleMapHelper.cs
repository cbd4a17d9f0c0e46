/*
 * Static helpers that query Google Maps web services (Distance Matrix, Place Autocomplete and
 * Geocoding) in their XML form and pull single values out of the reply. The keyed requests pick a
 * key at random from GoogleMapKeyCollection, log the URL with the key masked, and load the
 * response synchronously through XmlDocument with its resolver switched off. Most failures are
 * logged and turned into 0, an empty string or an empty list rather than thrown;
 * GetLocationByLatLong lets them through. The kilometer variants wrap the meter lookups and
 * convert through ParseHelper.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class GoogleMapHelper : MonoBehaviour {

    /// <summary>
    /// Base of every request URL below; each method appends the service path and query string to
    /// it.
    /// </summary>
    public static string MapsUrl = "https://maps.googleapis.com/maps/api/";

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    static string GoogleMapKeyqueryautocomplete = "YOUR_GOOGLE_API_KEY_1";
    static string GoogleMapKey = "YOUR_GOOGLE_API_KEY_2";
    static string GoogleDirectionMapKey = "YOUR_GOOGLE_API_KEY_1";

    static string GoogleMapKeyRalviLia = "YOUR_GOOGLE_API_KEY_2";

    static string GoogleMapKeyZenleVex = "YOUR_GOOGLE_API_KEY_3";

    static string GoogleMapKeyTalvetec = "YOUR_GOOGLE_API_KEY_4";

    static string GoogleMapKeyAllaVo = "YOUR_GOOGLE_API_KEY_2";

    /// <summary>
    /// Pool that the keyed requests pick from with System.Random; the chosen key is replaced by ***
    /// before a URL is logged.
    /// </summary>
    static string[] GoogleMapKeyCollection = { GoogleMapKeyRalviLia, GoogleMapKeyZenleVex, GoogleMapKeyTalvetec, GoogleMapKeyAllaVo };

    /// <summary>
    /// Asks the Distance Matrix service for the distance between two lat/lon pairs and returns the
    /// value of the first row's first element, which the service gives in meters. A network error,
    /// a bad response or a missing distance node (SelectSingleNode then returns null and the next
    /// line throws) is logged and yields 0, so callers cannot tell failure from zero distance.
    /// </summary>
    public static double GetDistanceInMeter(string startlat, string startlon, string endlat, string endlon)
    {
        try
        {

            System.Random rnd = new System.Random();
            int r = rnd.Next(0, GoogleMapKeyCollection.Length - 1);
            string selectedGoogleMapKey = GoogleMapKeyCollection[r];




            string Url = MapsUrl + "distancematrix/xml?origins=" + startlat + "," + startlon + "&destinations=" + endlat + "," + endlon + "&key=" + selectedGoogleMapKey;
            Debug.Log("Google Link: " + Url.Replace(selectedGoogleMapKey, "***"));
            XmlDocument doc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities referenced
            // by the response.
            doc.XmlResolver = null;
            // Load with a URL downloads synchronously, so the calling thread waits for the reply.
            doc.Load(Url);
            XmlNode node = doc.SelectSingleNode("/DistanceMatrixResponse/row/element/distance");


            string DistanceInMeter = node.SelectSingleNode("value").InnerText;



            return ParseHelper.ParseToDouble(DistanceInMeter, 2);
        }
        catch (Exception e)
        {
            Debug.Log("Google Key Exception: " + e.Message);
            return 0;
        }
    }

    /// <summary>
    /// Converts the meter result with ParseHelper.ParseToKM; a failed lookup arrives as 0 and is
    /// passed on.
    /// </summary>
    public static double GetDistanceInKM(string startlat, string startlon, string endlat, string endlon)
    {
        double DistanceInMeter = GetDistanceInMeter(startlat, startlon, endlat, endlon);
        return ParseHelper.ParseToKM(DistanceInMeter);
    }

    /// <summary>
    /// Same distance lookup, but origins and destinations are free-text places placed into the
    /// query as given. If either is empty or the literal text "null", no request is made and
    /// ParseToDouble receives the empty string; a null argument throws on Length and is caught,
    /// returning 0.
    /// </summary>
    public static double GetDistanceInMeterByPlace(string startPoint, string endPoint)
    {
        string DistanceInMeter_text = string.Empty;
        try
        {
            if (startPoint.Length > 0 && startPoint != "null" && endPoint.Length > 0 && endPoint != "null")
            {
                System.Random rnd = new System.Random();
                int r = rnd.Next(0, GoogleMapKeyCollection.Length - 1);
                string selectedGoogleMapKey = GoogleMapKeyCollection[r];

                // Sets a process-wide ServicePointManager callback that accepts a server
                // certificate only when there are no SSL policy errors; it replaces any callback
                // set elsewhere and stays in effect after this method returns.
                ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, error) =>
                {
                    return error == SslPolicyErrors.None;
                };

                string Url = MapsUrl + "distancematrix/xml?origins=" + startPoint + "&destinations=" + endPoint + "&key=" + selectedGoogleMapKey;
                Debug.Log("Google Link: " + Url.Replace(selectedGoogleMapKey, "***"));
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(Url);
                XmlNode node = doc.SelectSingleNode("/DistanceMatrixResponse/row/element/distance");


                DistanceInMeter_text = node.SelectSingleNode("value").InnerText;
            }
            return ParseHelper.ParseToDouble(DistanceInMeter_text, 2);
        }
        catch (Exception e)
        {
            Debug.Log("Google Key Exception: " + e.Message);
            return 0;
        }
    }

    public static double GetDistanceInKMByPlace(string startPoint, string endPoint)
    {
        double DistanceInMeter = GetDistanceInMeterByPlace(startPoint, endPoint);
        return ParseHelper.ParseToKM(DistanceInMeter);
    }
    /// <summary>
    /// Fetches Place Autocomplete suggestions for the typed text, biased to a 100 meter radius
    /// around the given point, and keeps only descriptions containing the typed text, ignoring
    /// case: input "park" keeps "Park Ave" and drops any suggestion without that substring. An
    /// empty or null input returns an empty list even if suggestions came back, and any exception
    /// is logged and also returns the empty list.
    /// </summary>
    public static List<string> GetLocation(string LocationTxt, string latitude, string longitude)
    {
        List<string> FinalLocation_List = new List<string>();
        List<string> Location_List = new List<string>();
        try
        {


            System.Random rnd = new System.Random();
            int r = rnd.Next(0, GoogleMapKeyCollection.Length - 1);
            string selectedGoogleMapKey = GoogleMapKeyCollection[r];

            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, error) =>
            {
                return error == SslPolicyErrors.None;
            };

            string Url = MapsUrl + "place/queryautocomplete/xml?key=" + selectedGoogleMapKey + "&input=" + LocationTxt + "&location=" + latitude + "," + longitude + "&radius=100";
            Debug.Log("Google Link: " + Url.Replace(selectedGoogleMapKey, "***"));
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Url);
            // Collects the text of every description element anywhere in the response, in document
            // order.
            XmlNodeList node = doc.GetElementsByTagName("description");
            string Description = string.Empty;
            foreach (XmlNode item in node)
            {
                Description = item.InnerText;
                Location_List.Add(Description);
                Debug.Log(Description);
            }


            if (!string.IsNullOrEmpty(LocationTxt) && LocationTxt.Length > 0)
            {
                FinalLocation_List = Location_List.FindAll(w => w.ToLower().Contains(LocationTxt.ToLower()));
            }

        }
        catch (Exception ex)
        {
            Debug.Log("Google Key Exception: " + ex.Message);
        }


        return FinalLocation_List;
    }
    /// <summary>
    /// Reverse-geocodes a point and returns the formatted_address of the first result when status
    /// is OK, otherwise an empty string. There is no try block here, so network errors, parse
    /// errors and a missing status element reach the caller.
    /// </summary>
    public static string GetLocationByLatLong(string latitude, string longitude)
    {
        string complete_address = string.Empty;

        string url = string.Format(MapsUrl + "geocode/xml?latlng={0},{1}&sensor=false",
                                    latitude, longitude);
        Debug.Log("Google Link: " + url);
        XElement xml = XElement.Load(url);

        if (xml.Element("status").Value == "OK")
        {
            XElement result = xml.Element("result");
            complete_address = result.Element("formatted_address").Value;
        }

        return complete_address;


    }
    /// <summary>
    /// Returns the Distance Matrix duration as the service's display text, not a number; empty
    /// input, the literal "null" or any caught error leaves it as an empty string.
    /// </summary>
    public static string GetDuration(string origins, string destinations)
    {
        string DurationInText = string.Empty;
        try
        {
            if (origins.Length > 0 && origins != "null" && destinations.Length > 0 && destinations != "null")
            {

                System.Random rnd = new System.Random();
                int r = rnd.Next(0, GoogleMapKeyCollection.Length - 1);
                string selectedGoogleMapKey = GoogleMapKeyCollection[r];

                ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, error) =>
                {
                    return error == SslPolicyErrors.None;
                };

                string Url = MapsUrl + "distancematrix/xml?origins=" + origins + "&destinations=" + destinations + "&key=" + selectedGoogleMapKey;
                Debug.Log("Google Link: " + Url.Replace(selectedGoogleMapKey, "***"));
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(Url);
                XmlNode node = doc.SelectSingleNode("/DistanceMatrixResponse/row/element/duration");


                DurationInText = node.SelectSingleNode("text").InnerText;
            }
        }
        catch (Exception e)
        {
            Debug.Log("Google Key Exception: " + e.Message);
        }
        return DurationInText;
    }

    /// <summary>
    /// Geocodes a place name and returns the latitude text of the first result; after trimming,
    /// spaces become '+', so " New York " is sent as "New+York". Any failure, including no result,
    /// returns an empty string.
    /// </summary>
    public static string GetLatByPlace(string Place)
    {
        try
        {

            Place = Place.Trim().Replace(" ", "+");
            string Url = MapsUrl + "geocode/xml?address=" + Place;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Url);
            XmlNode node = doc.SelectSingleNode("/GeocodeResponse/result/geometry/location");
            return node.SelectSingleNode("lat").InnerText;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Same request as GetLatByPlace, downloaded again on each call, but returns the lng text.
    /// </summary>
    public static string GetLonByPlace(string Place)
    {
        try
        {

            Place = Place.Trim().Replace(" ", "+");
            string Url = MapsUrl + "geocode/xml?address=" + Place;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Url);
            XmlNode node = doc.SelectSingleNode("/GeocodeResponse/result/geometry/location");
            return node.SelectSingleNode("lng").InnerText;
        }
        catch
        {
            return string.Empty;
        }
    }
}
