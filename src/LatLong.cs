/*
 * Converts between latitude/longitude and scene positions on an ellipsoid, and moves the attached
 * object to a given coordinate. SetPos places the transform through the ellipsoid LatLonToVec;
 * VecToLatLon goes back from a vector to degrees, writing into and returning the shared static
 * gps. The two-argument LatLonToVec overload uses a sphere and radians instead.
 */
using System;
using UnityEngine;

public class LatLong : MonoBehaviour
{
    const double Scale = 1000;
    const double EquatorRadius = 6378.137;
    const double PolarRadius = 6356.7523142;
    const double Eccentricity = 0.0033528106718309306;
    const double EccentricitySquared = 0.006694380004260718;
    const double LongRadius = 149600000;
    const double ShortRadius = 149580000;
    const double LSPro = 1.0001337077149353;
    const double Modulus = -0.00026743330762357687;
    const double R = 12756;


    public void SetPos(double latitude, double longitude)
    {
        // The altitude is passed explicitly so this binds to the ellipsoid overload; a
        // two-argument call would pick the radian overload below.
        transform.position = LatLonToVec(latitude, longitude, 1000).position;
    }

    /// <summary>
    /// W is the prime-vertical radius at the latitude. Example: latitude 0, longitude 90 gives W =
    /// EquatorRadius, z = 6378.137 + 1000 = 7378.137 and x about 0.
    /// </summary>
    public static Pose LatLonToVec(double latitude, double longitude, double altitude = 1000)
    {
        double x, y, z;
        double Sin = Math.Sin(DegreesToRadians(latitude));
        double Cos = Math.Cos(DegreesToRadians(latitude));
        double W = EquatorRadius / Math.Sqrt(1 - EccentricitySquared * Sin * Sin);
        z = (W + altitude) * Cos * Math.Sin(DegreesToRadians(longitude)) ;
        x = (W + altitude) * Cos * Math.Cos(DegreesToRadians(longitude)) ;
        y = (W * (1 - EccentricitySquared) + altitude) * Sin;
        // The height is multiplied by zero, so every result lies on the y = 0 plane.
        return new Pose { position = new Vector3((float)x, (float)y * 0, (float)z), rotation = Quaternion.identity };
    }

    public struct GPS
    {
        public double latitude { get; set; }
        public double longitude { get; set; }

    }
    public static GPS gps;
    public static GPS VecToLatLon(Vector3 vec, double altitude = 1000)
    {
        // Y-up as LatLonToVec writes it: the planar radius from x and z, the height from y.
        double d = Math.Sqrt(vec.x * vec.x + vec.z * vec.z);
        double theta = Math.Atan2((vec.y * EquatorRadius), (d * PolarRadius));
        double eDash = EccentricitySquared / (1 - EccentricitySquared);
        double stheta = Math.Sin(theta);
        double ctheta = Math.Cos(theta);
        // k is the geodetic latitude in radians, estimated in one closed-form step from the
        // auxiliary angle theta.
        double k = Math.Atan((vec.y + eDash * PolarRadius * stheta * stheta * stheta) / (d - EccentricitySquared * EquatorRadius * ctheta * ctheta * ctheta));
        double phi = Math.Atan2(vec.z, vec.x);
        double sphi = Math.Sin(k);
        double W = EquatorRadius / Math.Sqrt(1 - EccentricitySquared * sphi * sphi);
        altitude = d / Math.Cos(k) - W;
        gps.latitude = RadiansToDegrees(k);
        gps.longitude = RadiansToDegrees(phi);
        return gps;
    }

    static double RadiansToDegrees(double x)
    {
        return 180.0 * x / Mathf.PI;
    }

    static double DegreesToRadians(double x)
    {
        return Mathf.PI * x / 180.0;
    }

    /// <summary>
    /// Angles are used as radians, since no conversion is applied; rotation stays at the struct
    /// default.
    /// </summary>
    public static Pose LatLonToVec(double latitude, double longitude)
    {
        return new Pose { position = new Vector3((float)(R * Math.Cos(latitude) * Math.Cos(longitude)), (float)(R * Math.Sin(latitude)) * 0, (float)(R * Math.Cos(latitude) * Math.Sin(longitude)))};
    }
}
