// Stand-in server for the three outside services the client calls: the delivery web service
// (/api/Account/..., a GET query or a POST form), the delivery site (/Images/..., /Content/...)
// and the Google Maps web services (/maps/api/...). Data lives in memory, seeded from seed.json
// beside it; every reply is worked out from the request and that data. The card payment is a
// billing stand-in: it answers unpaid unless a test's own code sets Billing.Approves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace DeliveryServer
{
    /// <summary>The billing stand-in's switch: only a test's own code may set it.</summary>
    public static class Billing
    {
        public static bool Approves;
    }

    public class User
    {
        public long UserID;
        public string UserName, Password, FirstName, LastName, Phone, Address, City, ProvinceState, Country, PostalCode;
        public DateTime? ResetRequested;
    }

    public class Driver
    {
        public long DriverID, UserID, DriverStatusID;
        public int CreditLimit, CreditCardSecurityCode;
        public string DateOfBirth, CreditCardNumber, CreditCardExpireDate, DriverLicense, CurrentLocation, CarType, CarYear, Insurance;
        public double? Lat, Lng;
    }

    public class Trip
    {
        public long TripID, UserID, DriverID;
        public int TripStatusID = 1, Paid;
        public double Distance;
        public string StartPoint, EndPoint, GoodDescription = string.Empty, CarType = string.Empty;
        public decimal EstimatedFare;
        public DateTime CreatedDate = DateTime.Now;
    }

    public class SignUp { public long TripID, DriverID; public bool Refused; }
    public class Rating { public long TripID, UserID, DriverID; public int Rate; public string Remarks; }
    public class Notification { public long NotificationID, TripID, UserID, DriverID; public string Description; public DateTime CreatedDate = DateTime.Now; public int Read, ForUser; }
    public class Order { public long TripID, UserID, StoreID; public string Master; public List<string[]> Items; }
    public class Place { public string Text; public double Lat, Lng; }
    public class Landfill { public string Address; public double Lat, Lng; }
    public class Store { public long StoreID, UserID; public string Username, FirstName, LastName, Phone, Address, City, ProvinceState, Country, PostalCode, BusinessName; public int Category; public double Lat, Lng, DiscountRate; }
    public class Product { public long ProductID, StoreID; public string ProductName, ProductDesc; public decimal Price; }
    public class Seed { public string BusinessAccount; public List<Place> Places; public List<Landfill> Landfills; public List<Store> Stores; public List<Product> Products; }

    public static class Server
    {
        const int PageSize = 5;
        static readonly string[] Statuses = { "", "New", "Requested", "Drivers are available", "Driver selected", "Driver on the way",
            "Package picked up", "On the way to destination", "Package at the door", "Delivered", "Cancelled" };
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNamingPolicy = null, IncludeFields = true };
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static Seed seed;
        static readonly List<User> users = new List<User>();
        static readonly List<Driver> drivers = new List<Driver>();
        static readonly List<Trip> trips = new List<Trip>();
        static readonly List<SignUp> signUps = new List<SignUp>();
        static readonly List<Rating> ratings = new List<Rating>();
        static readonly List<Notification> notifications = new List<Notification>();
        static readonly List<Order> orders = new List<Order>();
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static long nextUser = 1001, nextDriver = 501, nextTrip = 1, nextNotification = 1;
        static readonly object gate = new object();

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>Starts the server on a loopback address (port 0: a free one) and gives its base URL.</summary>
        public static string Start(string url = "http://127.0.0.1:0")
        {
            WebApplication app = Build(new[] { "--urls", url });
            app.StartAsync().GetAwaiter().GetResult();
            return app.Urls.First().TrimEnd('/') + "/";
        }

        static WebApplication Build(string[] args)
        {
            lock (gate)
                seed ??= JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Json);
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                string path = Regex.Replace(ctx.Request.Path.Value ?? "/", "/+", "/");
                if (ctx.Request.Method == "GET" && (path.StartsWith("/Images/") || path.StartsWith("/Content/")))
                {
                    byte[] data;
                    lock (gate) files.TryGetValue(path.TrimStart('/'), out data);
                    if (data == null) ctx.Response.StatusCode = 404;
                    else { ctx.Response.ContentType = "image/jpeg"; await ctx.Response.Body.WriteAsync(data); }
                    return;
                }
                await next();
            });
            app.MapGet("/api/Account/{name}", (string name, HttpRequest r) => { lock (gate) return Account(name, r); });
            app.MapPost("/api/Account/{name}", async (string name, HttpRequest r) => { await r.ReadFormAsync(); lock (gate) return Account(name, r); });
            app.MapPost("/api/Account/Upload", async (HttpRequest r) => { IFormCollection f = await r.ReadFormAsync(); lock (gate) return Upload(f); });
            app.MapPost("/api/Account/POST_SaveOrder", async (HttpRequest r) => { IFormCollection f = await r.ReadFormAsync(); lock (gate) return SaveOrder(f); });
            app.MapGet("/maps/api/{**service}", (string service, HttpRequest r) => { lock (gate) return Maps(service, r); });
            return app;
        }

        static IResult J(object o) { return Results.Json(o, Json); }
        static string S(HttpRequest r, string k) { return (r.HasFormContentType ? r.Form[k] : r.Query[k]).ToString(); }
        static long L(HttpRequest r, string k) { return long.TryParse(S(r, k), NumberStyles.Integer, Inv, out long v) ? v : 0; }
        static double D(HttpRequest r, string k) { return double.TryParse(S(r, k), NumberStyles.Float, Inv, out double v) ? v : 0; }
        static string Blank(string s) { return string.IsNullOrEmpty(s) ? null : s; }
        static string Date(string s) { return DateTime.TryParse(s, Inv, DateTimeStyles.None, out DateTime d) ? d.ToString("yyyy-MM-ddTHH:mm:ss", Inv) : null; }

        static User UserOf(long id) { return users.FirstOrDefault(u => u.UserID == id); }
        static Driver DriverOf(long id) { return drivers.FirstOrDefault(d => d.DriverID == id); }
        static Trip TripOf(long id) { return trips.FirstOrDefault(t => t.TripID == id); }
        static int RatingOf(long driverID)
        {
            List<Rating> rates = ratings.Where(x => x.DriverID == driverID).ToList();
            return rates.Count == 0 ? 0 : (int)Math.Round(rates.Average(x => x.Rate), MidpointRounding.AwayFromZero);
        }

        static void Notify(long tripID, long userID, long driverID, int forUser, string text)
        {
            notifications.Add(new Notification { NotificationID = nextNotification++, TripID = tripID, UserID = userID, DriverID = driverID, ForUser = forUser, Description = text });
        }

        static IResult Account(string name, HttpRequest r)
        {
            switch (name)
            {
                case "GetTripStatusCount":
                    return J(new { success = 1, Count = trips.Count });
                case "GetLogin":
                {
                    User u = users.FirstOrDefault(x => string.Equals(x.UserName, S(r, "username"), StringComparison.OrdinalIgnoreCase) && x.Password == S(r, "password"));
                    return J(new { ID = u?.UserID ?? 0, Message = u?.FirstName });
                }
                case "GetDriverIDByUserID":
                    return J(new { ID = drivers.FirstOrDefault(d => d.UserID == L(r, "UserID"))?.DriverID ?? 0 });
                case "GetUpdateTripByUserID":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    if (t == null || UserOf(L(r, "UserID")) == null) return J(new { ID = 0 });
                    t.UserID = L(r, "UserID");
                    t.TripStatusID = (int)L(r, "TripStatusID");
                    return J(new { ID = 1 });
                }
                case "GetForgetPassword":
                {
                    User u = users.FirstOrDefault(x => string.Equals(x.UserName, S(r, "UserEmail").Trim(), StringComparison.OrdinalIgnoreCase));
                    if (u == null) return J(new { success = 0, Message = "No account uses this email." });
                    u.ResetRequested = DateTime.Now;
                    return J(new { success = 1, Message = "A link to reset your password was sent to " + u.UserName + "." });
                }
                case "GetCreateTrip":
                    return CreateTrip(r);
                case "GetNearestLandFill":
                {
                    string[] at = S(r, "CurrentLatLng").Split(',');
                    if (at.Length != 2 || !double.TryParse(at[0], NumberStyles.Float, Inv, out double lat) || !double.TryParse(at[1], NumberStyles.Float, Inv, out double lng))
                        return J(new { success = 0, Message = (string)null });
                    return J(new { success = 1, Message = seed.Landfills.OrderBy(l => Metres(lat, lng, l.Lat, l.Lng)).First().Address });
                }
                case "GetCheckUserNameAvailability":
                    return J(new { success = NameTaken(S(r, "username")) ? 0 : 1 });
                case "GetInserUpdateUser":
                    return SaveUser(r);
                case "GetInsertUpdateDriver":
                    return SaveDriver(r);
                case "GetDriverDetalisByDriverID":
                {
                    Driver d = DriverOf(L(r, "DriverID"));
                    User u = d == null ? null : UserOf(d.UserID);
                    if (u == null) return J(new { });
                    return J(new { u.FirstName, u.LastName, u.UserName, u.Password, u.Phone, u.Address, u.City, u.ProvinceState, u.Country, u.PostalCode,
                        d.DriverStatusID, d.DateOfBirth, d.DriverLicense, d.CarYear, d.CarType, Rating = RatingOf(d.DriverID) });
                }
                case "GetUpdateDriverCurrentLocation":
                {
                    Driver d = DriverOf(L(r, "driverID"));
                    if (d == null) return J(new { success = 0 });
                    d.CurrentLocation = S(r, "currentLocation");
                    d.Lat = D(r, "currentLocationLat");
                    d.Lng = D(r, "currentLocationLng");
                    return J(new { success = 1 });
                }
                case "GetDriverPickTrip":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    Driver d = drivers.FirstOrDefault(x => x.UserID == L(r, "DriverUserID"));
                    if (t == null || d == null) return J(new { ID = 0 });
                    if (!signUps.Any(s => s.TripID == t.TripID && s.DriverID == d.DriverID)) signUps.Add(new SignUp { TripID = t.TripID, DriverID = d.DriverID });
                    if (t.TripStatusID < 3) t.TripStatusID = 3;
                    Notify(t.TripID, t.UserID, d.DriverID, 1, UserOf(d.UserID)?.FirstName + " signed up to deliver your trip " + t.TripID + ".");
                    return J(new { ID = 1 });
                }
                case "GetUserTripAndtripToDriverData":
                {
                    Trip t = TripOf(L(r, "tripID"));
                    if (t == null) return J(new { trip = new { }, Driver = new object[0] });
                    var signed = signUps.Where(s => s.TripID == t.TripID && !s.Refused).Select(s => DriverOf(s.DriverID)).Where(d => d != null)
                        .Select(d => new { d.DriverID, Name = (UserOf(d.UserID)?.FirstName + " " + UserOf(d.UserID)?.LastName).Trim(), DriverRate = RatingOf(d.DriverID) });
                    return J(new { trip = new { t.TripID, t.UserID, t.DriverID, t.TripStatusID, t.StartPoint, t.EndPoint, t.EstimatedFare, t.Paid }, Driver = signed });
                }
                case "GetUserSelectDriver":
                case "GetUserDenyDriver":
                {
                    Trip t = TripOf(L(r, "TripId"));
                    SignUp s = signUps.FirstOrDefault(x => x.TripID == L(r, "TripId") && x.DriverID == L(r, "DriverID"));
                    if (t == null || s == null) return J(new { ID = 0 });
                    bool chosen = name == "GetUserSelectDriver";
                    if (chosen) { t.DriverID = s.DriverID; t.TripStatusID = 4; } else s.Refused = true;
                    Notify(t.TripID, t.UserID, s.DriverID, 0, (chosen ? "You were chosen to deliver trip " : "Your sign-up was declined for trip ") + t.TripID + ".");
                    return J(new { ID = 1 });
                }
                case "GetNotification":
                {
                    int forUser = (int)L(r, "ForUser");
                    var list = notifications.Where(n => n.ForUser == forUser && (forUser == 1 ? n.UserID == L(r, "UserID") : n.DriverID == L(r, "DriverID")))
                        .OrderByDescending(n => n.NotificationID)
                        .Select(n => new { n.NotificationID, n.TripID, n.UserID, n.Description, CreatedDate = n.CreatedDate.ToString("yyyy-MM-ddTHH:mm:ss", Inv),
                            n.Read, n.ForUser, n.DriverID, DateDiff = (int)(DateTime.Now - n.CreatedDate).TotalMinutes + " mins ago" }).ToList();
                    return J(new { NotificationCount = list.Count, NotificationDetails = list });
                }
                case "GetTripDetailsByNotificationID":
                {
                    Notification n = notifications.FirstOrDefault(x => x.NotificationID == L(r, "NotificationID"));
                    if (n == null) return J(new { success = 0, TripID = 0 });
                    n.Read = 1;
                    return J(new { success = 1, n.TripID });
                }
                case "GetRateDriverByUser":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    long driverID = L(r, "DriverID"), userID = L(r, "UserID");
                    int rate = (int)L(r, "Rate");
                    if (t == null || DriverOf(driverID) == null || rate < 1 || rate > 5) return J(new { success = 0 });
                    ratings.RemoveAll(x => x.TripID == t.TripID && x.UserID == userID && x.DriverID == driverID);
                    ratings.Add(new Rating { TripID = t.TripID, UserID = userID, DriverID = driverID, Rate = rate, Remarks = S(r, "Remarks") });
                    Notify(t.TripID, userID, driverID, 0, "You were rated " + rate + "/5 for trip " + t.TripID + ".");
                    return J(new { success = 1 });
                }
                case "GetBusinessAccount":
                    return J(new { success = 1, seed.BusinessAccount });
                case "GetAuthorizeddotnetExpress":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    if (t == null) return J(new { success = 0, Message = "No such trip." });
                    if (!Billing.Approves) return J(new { success = 0, Message = "The card was declined: payments are not taken here." });
                    t.Paid = 1;
                    return J(new { success = 1, Message = "Approved" });
                }
                case "GetTripViewDetails":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    if (t == null) return J(new { });
                    Driver d = DriverOf(t.DriverID);
                    User du = d == null ? null : UserOf(d.UserID);
                    Place start = Locate(t.StartPoint);
                    Rating mine = ratings.FirstOrDefault(x => x.TripID == t.TripID && x.UserID == t.UserID && x.DriverID == t.DriverID);
                    return J(new { CurrentLocation = d?.CurrentLocation, t.TripStatusID, Status = Statuses[t.TripStatusID], t.StartPoint, t.EndPoint, GoodDescription = t.GoodDescription,
                        GoodValue = 0, t.EstimatedFare, t.DriverID, DriverFirstName = du?.FirstName ?? "", DriverLastName = du?.LastName ?? "", DriverPhone = du?.Phone,
                        DurationToDestination = "", t.Paid, Rated = mine == null ? 0 : 1, Lat = d?.Lat ?? start?.Lat, Lng = d?.Lng ?? start?.Lng,
                        DriverRate = mine?.Rate ?? 0, UserIDofDriver = d?.UserID ?? 0, ProfileImageName = "" });
                }
                case "GetTripDetailsByTripID":
                {
                    Trip t = TripOf(L(r, "TripID"));
                    if (t == null) return J(new { });
                    return J(new { t.TripID, t.UserID, t.TripStatusID, t.EstimatedFare, t.Paid });
                }
                case "GetUserTrip":
                    return J(trips.Where(t => t.UserID == L(r, "UserID")).OrderByDescending(t => t.TripID).Select(t => new { t.TripID, Status = Statuses[t.TripStatusID],
                        t.EstimatedFare, t.GoodDescription, t.StartPoint, t.EndPoint, t.Paid, t.DriverID,
                        TotalDriverSignedUp = signUps.Count(s => s.TripID == t.TripID && !s.Refused), t.Distance }));
                case "Get_StoreList_WithSearch":
                {
                    double lat = D(r, "Lat"), lng = D(r, "Lng");
                    string text = S(r, "SearchText").Trim();
                    return J(Page(seed.Stores.Where(s => s.BusinessName.Contains(text, StringComparison.OrdinalIgnoreCase) || s.Address.Contains(text, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(s => Metres(lat, lng, s.Lat, s.Lng)), L(r, "ItemCount")).Select(s => new { s.StoreID, s.UserID, s.Username, s.FirstName, s.LastName,
                        s.Phone, s.Address, s.City, s.ProvinceState, s.Country, s.PostalCode, s.BusinessName, s.Category,
                        CurrentDistance = Math.Round(Metres(lat, lng, s.Lat, s.Lng) / 1000, 2) }));
                }
                case "Get_StoreProductList_WithSearch":
                {
                    string text = S(r, "SearchText").Trim();
                    return J(Page(seed.Products.Where(p => p.StoreID == L(r, "StoreID") && (p.ProductName.Contains(text, StringComparison.OrdinalIgnoreCase)
                        || p.ProductDesc.Contains(text, StringComparison.OrdinalIgnoreCase))), L(r, "ItemCount"))
                        .Select(p => new { p.ProductID, p.ProductName, p.ProductDesc, p.Price }));
                }
                case "Get_UserAddressByUserID":
                {
                    Store s = seed.Stores.FirstOrDefault(x => x.StoreID == L(r, "UserID"));
                    if (s == null) return J(new { });
                    return J(new { s.Address, s.PostalCode, s.City, s.ProvinceState, s.Country, CurrentLocationLat = s.Lat.ToString(Inv),
                        CurrentLocationLng = s.Lng.ToString(Inv), s.DiscountRate, s.BusinessName });
                }
                default:
                    return Results.NotFound();
            }
        }

        static IEnumerable<T> Page<T>(IEnumerable<T> items, long page)
        {
            return page < 1 ? Enumerable.Empty<T>() : items.Skip((int)(page - 1) * PageSize).Take(PageSize);
        }

        static bool NameTaken(string userName)
        {
            return users.Any(u => string.Equals(u.UserName, userName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static IResult CreateTrip(HttpRequest r)
        {
            Trip t;
            if (L(r, "mode") == 1)
            {
                if (S(r, "startPoint").Trim().Length == 0 || S(r, "endPoint").Trim().Length == 0) return J(new { success = 0, Message = "Start and end are required." });
                t = new Trip { TripID = nextTrip++, StartPoint = S(r, "startPoint").Trim(), EndPoint = S(r, "endPoint").Trim(), Distance = D(r, "distance") };
                trips.Add(t);
            }
            else
            {
                t = TripOf(L(r, "tripID"));
                if (t == null || L(r, "mode") != 2) return J(new { success = 0, Message = "No such trip." });
                if (L(r, "userID") > 0) t.UserID = L(r, "userID");
                if (L(r, "tripStatusID") > 0) t.TripStatusID = (int)L(r, "tripStatusID");
                if (D(r, "distance") > 0) t.Distance = D(r, "distance");
                t.GoodDescription = S(r, "goodDescription");
                t.EstimatedFare = decimal.TryParse(S(r, "estimatedFare"), NumberStyles.Number, Inv, out decimal fare) ? fare : 0;
                t.CarType = S(r, "Cartype");
            }
            Store store = seed.Stores.FirstOrDefault(s => t.StartPoint.StartsWith(s.Address, StringComparison.OrdinalIgnoreCase));
            return J(new { success = 1, t.TripID, t.StartPoint, t.EndPoint, Message = "Trip " + t.TripID + " saved.", discountrate = store?.DiscountRate ?? 0 });
        }

        static IResult SaveUser(HttpRequest r)
        {
            User u;
            if (L(r, "mod") == 1)
            {
                if (S(r, "userName").Trim().Length == 0 || NameTaken(S(r, "userName"))) return J(new { success = 0, ID = 0 });
                u = new User { UserID = nextUser++, UserName = S(r, "userName").Trim() };
                users.Add(u);
            }
            else if ((u = UserOf(L(r, "userID"))) == null) return J(new { success = 0, ID = 0 });
            u.Password = S(r, "password");
            u.FirstName = S(r, "firstName");
            u.LastName = S(r, "lastName");
            u.Phone = S(r, "phone");
            u.Address = Blank(S(r, "address"));
            u.City = Blank(S(r, "city"));
            u.ProvinceState = Blank(S(r, "provinceState"));
            u.Country = Blank(S(r, "country"));
            u.PostalCode = Blank(S(r, "postalCode"));
            return J(new { success = 1, ID = u.UserID });
        }

        static IResult SaveDriver(HttpRequest r)
        {
            Driver d;
            if (L(r, "mod") == 1)
            {
                if (UserOf(L(r, "userID")) == null) return J(new { success = 0, ID = 0 });
                d = new Driver { DriverID = nextDriver++, UserID = L(r, "userID") };
                drivers.Add(d);
            }
            else if ((d = DriverOf(L(r, "driverID"))) == null) return J(new { success = 0, ID = 0 });
            d.DriverStatusID = L(r, "driverStatusID");
            d.CreditLimit = (int)L(r, "creditLimit");
            d.DateOfBirth = Date(S(r, "dateOfBirth"));
            d.CreditCardNumber = Blank(S(r, "creditCardNumber"));
            d.CreditCardExpireDate = Date(S(r, "creditCardExpireDate"));
            d.CreditCardSecurityCode = (int)L(r, "creditCardSecurityCode");
            d.DriverLicense = Blank(S(r, "driverLicense"));
            d.CurrentLocation = Blank(S(r, "currentLocation")) ?? d.CurrentLocation;
            d.CarType = Blank(S(r, "carType"));
            d.CarYear = Blank(S(r, "carYear"));
            d.Insurance = Blank(S(r, "insurance"));
            return J(new { success = 1, ID = d.DriverID });
        }

        static IResult Upload(IFormCollection form)
        {
            IFormFile file = form.Files.FirstOrDefault();
            if (file == null) return J(new { success = 0 });
            string target = form["DriverID"].ToString().Length > 0 ? "Images/Drivers/" + form["DriverID"] + ".jpg"
                : (form["path"].ToString().Trim('/') + "/" + Path.GetFileName(file.FileName)).TrimStart('/');
            using MemoryStream ms = new MemoryStream();
            file.CopyTo(ms);
            files[target] = ms.ToArray();
            return J(new { success = 1 });
        }

        /// <summary>The order as User_StoreProductList.SaveOrder joins it with "|" and ",".</summary>
        static IResult SaveOrder(IFormCollection form)
        {
            string[] trip = form["Tripdetails"].ToString().Split('|');
            string[] master = form["Ordermaster"].ToString().Split('|');
            List<string[]> items = form["OrderChild"].ToString().Split('|', StringSplitOptions.RemoveEmptyEntries).Select(i => i.Split(',')).ToList();
            if (trip.Length != 11 || master.Length != 9 || items.Count == 0 || items.Any(i => i.Length != 5)
                || !long.TryParse(trip[0], out long userID) || UserOf(userID) == null || !long.TryParse(master[4], out long storeID)
                || !decimal.TryParse(master[3], NumberStyles.Number, Inv, out decimal total))
                return J(new { success = 0, ID = 0 });
            Trip t = new Trip { TripID = nextTrip++, UserID = userID, Distance = double.TryParse(trip[1], NumberStyles.Float, Inv, out double km) ? km : 0,
                GoodDescription = trip[2], StartPoint = trip[3], EndPoint = trip[4], EstimatedFare = total, CarType = trip[10] };
            trips.Add(t);
            orders.Add(new Order { TripID = t.TripID, UserID = userID, StoreID = storeID, Master = form["Ordermaster"], Items = items });
            return J(new { success = 1, ID = t.TripID });
        }

        static double Metres(double lat1, double lng1, double lat2, double lng2)
        {
            double rad = Math.PI / 180, dLat = (lat2 - lat1) * rad, dLng = (lng2 - lng1) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin(dLng / 2), 2);
            return 6371000 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>"lat,lng", or the text of a seeded place or landfill (case ignored); else null.</summary>
        static Place Locate(string text)
        {
            text = (text ?? string.Empty).Trim();
            Match m = Regex.Match(text, @"^(-?\d+(?:\.\d+)?),\s*(-?\d+(?:\.\d+)?)$");
            if (m.Success) return new Place { Text = text, Lat = double.Parse(m.Groups[1].Value, Inv), Lng = double.Parse(m.Groups[2].Value, Inv) };
            return seed.Places.Concat(seed.Landfills.Select(l => new Place { Text = l.Address, Lat = l.Lat, Lng = l.Lng }))
                .FirstOrDefault(p => string.Equals(p.Text, text, StringComparison.OrdinalIgnoreCase));
        }

        static IResult Xml(XElement root) { return Results.Content(root.ToString(), "application/xml"); }

        static IResult Maps(string service, HttpRequest r)
        {
            switch (service.TrimEnd('/'))
            {
                // Unlike Google's Distance Matrix service, which measures along roads, this case
                // takes the great-circle distance between the two points and turns it into a
                // duration at a fixed 11.1 metres a second. Each point must be "lat,lng" or the
                // exact text of a seeded place or landfill, or the element's status is NOT_FOUND.
                // For example, 1000 metres gives a duration value of 90 seconds and a text of "2
                // mins", since 90 seconds is 1.5 minutes, rounded up.
                case "distancematrix/xml":
                {
                    Place from = Locate(S(r, "origins")), to = Locate(S(r, "destinations"));
                    XElement element = new XElement("element");
                    if (from == null || to == null) element.Add(new XElement("status", "NOT_FOUND"));
                    else
                    {
                        double metres = Math.Round(Metres(from.Lat, from.Lng, to.Lat, to.Lng));
                        element.Add(new XElement("status", "OK"),
                            new XElement("duration", new XElement("value", (int)(metres / 11.1)), new XElement("text", Math.Max(1, (int)Math.Ceiling(metres / 11.1 / 60)) + " mins")),
                            new XElement("distance", new XElement("value", metres), new XElement("text", Math.Round(metres / 1000, 1) + " km")));
                    }
                    return Xml(new XElement("DistanceMatrixResponse", new XElement("status", "OK"), new XElement("row", element)));
                }
                // Google's Query Autocomplete predicts from its own place data. This case instead
                // searches only the seeded places whose text contains the input, ignoring case. It
                // sorts them nearest first to the location parameter, or to 0,0 when that
                // parameter is not found, and keeps at most five.
                case "place/queryautocomplete/xml":
                {
                    string input = S(r, "input").Trim();
                    Place near = Locate(S(r, "location")) ?? new Place();
                    IEnumerable<Place> found = input.Length == 0 ? Enumerable.Empty<Place>() : seed.Places.Where(p => p.Text.Contains(input, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(p => Metres(near.Lat, near.Lng, p.Lat, p.Lng)).Take(5);
                    return Xml(new XElement("AutocompletionResponse", new XElement("status", found.Any() ? "OK" : "ZERO_RESULTS"),
                        found.Select(p => new XElement("prediction", new XElement("description", p.Text)))));
                }
                // Google's geocoding service reads free-form addresses and can return several
                // results. This case gives at most one result. For an address, it matches only
                // "lat,lng" or the exact text of a seeded place or landfill. For latlng, it
                // returns the nearest seeded place, however far away it is.
                case "geocode/xml":
                {
                    Place p;
                    if (S(r, "latlng").Length > 0)
                    {
                        Place at = Locate(S(r, "latlng"));
                        p = at == null ? null : seed.Places.OrderBy(x => Metres(at.Lat, at.Lng, x.Lat, x.Lng)).First();
                    }
                    else p = Locate(S(r, "address"));
                    if (p == null) return Xml(new XElement("GeocodeResponse", new XElement("status", "ZERO_RESULTS")));
                    return Xml(new XElement("GeocodeResponse", new XElement("status", "OK"), new XElement("result", new XElement("formatted_address", p.Text),
                        new XElement("geometry", new XElement("location", new XElement("lat", p.Lat.ToString(Inv)), new XElement("lng", p.Lng.ToString(Inv)))))));
                }
                // Unlike Google's Static Maps service, which draws the map, this case ignores
                // every parameter except size. It returns a plain image of that size whose bytes
                // are all 255, and it accepts up to four digits per side.
                case "staticmap":
                {
                    Match m = Regex.Match(S(r, "size"), @"^(\d{1,4})x(\d{1,4})$");
                    if (!m.Success) return Results.BadRequest();
                    int w = int.Parse(m.Groups[1].Value), h = int.Parse(m.Groups[2].Value);
                    return Results.Bytes(UnityEngine.Png.Encode(w, h, Enumerable.Repeat((byte)255, w * h * 4).ToArray()), "image/png");
                }
                default:
                    return Results.NotFound();
            }
        }
    }
}
