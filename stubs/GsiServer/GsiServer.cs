// Stand-in for the GSI service xy2bl.pl: zone VIII's publicX (northing, m) and publicY (easting, m) to
// latitude and longitude by the inverse transverse Mercator projection on GRS80.
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class GsiServer
{
	const double a = 6378137, f = 1 / 298.257222101, k0 = 0.9999, e2 = 2 * f - f * f, ep2 = e2 / (1 - e2);
	const double e4 = e2 * e2, e6 = e4 * e2, m0 = 1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256;
	const double lat0 = 36 * Math.PI / 180, lon0 = 138.5;

	public static void Main (string [] args)
	{
		Start (int.Parse (args [0]));
		Thread.Sleep (Timeout.Infinite);
	}

	// Any host: a proxied request keeps the service's.
	public static HttpListener Start (int port)
	{
		HttpListener listener = new HttpListener ();
		listener.Prefixes.Add ("http://+:" + port + "/");
		listener.Start ();
		Task.Run (() => { while (listener.IsListening) Answer (listener.GetContext ()); });
		return listener;
	}

	static void Answer (HttpListenerContext context)
	{
		var query = context.Request.QueryString;
		var invariant = CultureInfo.InvariantCulture;
		string body = "unreadable request";
		// Only zone 8 is answered here, and any other zone, path or unparsable coordinate gets
		// status 400, whereas the public service accepts zones 1 to 19.
		if (context.Request.Url.AbsolutePath == "/sokuchi/surveycalc/surveycalc/xy2bl.pl" && query ["zone"] == "8"
			&& double.TryParse (query ["publicX"], invariant, out double x) && double.TryParse (query ["publicY"], invariant, out double y)) {
			(double latitude, double longitude) = ToLatLong (x, y);
			body = string.Format (invariant, "<ExportData><OutputData><latitude>{0:0.00000000}</latitude><longitude>{1:0.00000000}</longitude></OutputData></ExportData>", latitude, longitude);
		} else {
			context.Response.StatusCode = 400;
		}
		context.Response.OutputStream.Write (Encoding.UTF8.GetBytes (body));
		context.Response.Close ();
	}

	static double Arc (double phi) =>
		a * (m0 * phi - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin (2 * phi)
			+ (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin (4 * phi) - 35 * e6 / 3072 * Math.Sin (6 * phi));

	// By the footpoint latitude's series.
	static (double, double) ToLatLong (double x, double y)
	{
		double e1 = (1 - Math.Sqrt (1 - e2)) / (1 + Math.Sqrt (1 - e2)), mu = (Arc (lat0) + x / k0) / (a * m0);
		double phi1 = mu + (1.5 * e1 - 27 * e1 * e1 * e1 / 32) * Math.Sin (2 * mu) + 21 * e1 * e1 / 16 * Math.Sin (4 * mu) + 151 * e1 * e1 * e1 / 96 * Math.Sin (6 * mu);
		double sin = Math.Sin (phi1), cos = Math.Cos (phi1), t = sin * sin / (cos * cos), c = ep2 * cos * cos, w = 1 - e2 * sin * sin;
		double n = a / Math.Sqrt (w), d = y / (n * k0), d2 = d * d;
		double phi = phi1 - sin / cos * w / (1 - e2) * d2 * (0.5 - (5 + 3 * t + 10 * c - 4 * c * c - 9 * ep2) * d2 / 24
			+ (61 + 90 * t + 298 * c + 45 * t * t - 252 * ep2 - 3 * c * c) * d2 * d2 / 720);
		double lambda = d * (1 - (1 + 2 * t + c) * d2 / 6 + (5 - 2 * c + 28 * t - 3 * c * c + 8 * ep2 + 24 * t * t) * d2 * d2 / 120) / cos;
		return (phi * 180 / Math.PI, lon0 + lambda * 180 / Math.PI);
	}
}
