/*
 * Computes the great-circle distance between two latitude/longitude points given in degrees, using
 * the spherical law of cosines.
 */
using UnityEngine;

using System;

public static class GeoLocation {
    public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit) {
        double theta = lon1 - lon2;
        double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
        // Rounding can push the sum just past ±1 for equal or opposite points, where Acos gives NaN.
        dist = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dist)));
        dist = rad2deg(dist);
        // Arc degrees times 60 times 1.1515 gives miles, e.g. one degree is 69.09 miles. 'K'
        // converts to km (111.19) and 'N' to nautical miles; any other unit stays in miles.
        dist = dist * 60 * 1.1515;
        if(unit == 'K') {
            dist = dist * 1.609344;
        } else if(unit == 'N') {
            dist = dist * 0.8684;
        }
        return dist;
    }

    private static double deg2rad(double deg) {
        return (deg * Math.PI / 180.0);
    }

    private static double rad2deg(double rad) {
        return rad / Math.PI * 180.0;
    }
}
