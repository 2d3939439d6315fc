// Replaces cs_net_lib.Compare (component helper library): double comparisons with one absolute tolerance.
using System;

namespace cs_net_lib
{
    public static class Compare
    {
        public const double Epsilon = 0.001;

        public static bool EQ(double a, double b) { return Math.Abs(a - b) <= Epsilon; }
        public static bool NE(double a, double b) { return !EQ(a, b); }
        public static bool GT(double a, double b) { return a - b > Epsilon; }
        public static bool GE(double a, double b) { return !LT(a, b); }
        public static bool LT(double a, double b) { return b - a > Epsilon; }
        public static bool LE(double a, double b) { return !GT(a, b); }
        public static bool ZR(double a) { return EQ(a, 0.0); }
        public static bool NZ(double a) { return !ZR(a); }

        // In range, bounds included (low <= high).
        public static bool IE(double value, double low, double high) { return GE(value, low) && LE(value, high); }
    }
}
