// Stand-in for Qarth's helpers and log (Qarth is not available here): colour/number parsing, transform helpers, log lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Qarth
{
    public static class Helper
    {
        // "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed); anything else gives white.
        public static Color String2ColorHex(this string hex)
        {
            string s = (hex ?? string.Empty).Trim().TrimStart('#');
            uint value;
            if ((s.Length != 6 && s.Length != 8) || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                Log.w("String2ColorHex: bad colour '" + hex + "'");
                return Color.white;
            }
            if (s.Length == 6)
            {
                value = (value << 8) | 0xFF;
            }
            return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        }

        public static float String2Float(string s)
        {
            float value;
            float.TryParse((s ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }

    public static class UnityExtensions
    {
        // Milliseconds since 1970-01-01 UTC, as text.
        public static string GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        }

        public static T AddMissingComponent<T>(this GameObject go) where T : Component
        {
            T com = go.GetComponent<T>();
            if ((UnityEngine.Object)com == null)
            {
                com = go.AddComponent<T>();
            }
            return com;
        }

        public static List<Transform> GetChildTrsList(this Transform trs)
        {
            List<Transform> list = new List<Transform>();
            for (int i = 0; i < trs.childCount; i++)
            {
                list.Add(trs.GetChild(i));
            }
            return list;
        }

        public static void SetLocalZ(this Transform trs, float z)
        {
            Vector3 pos = trs.localPosition;
            pos.z = z;
            trs.localPosition = pos;
        }
    }

    public static class RandomHelper
    {
        // max excluded
        public static int Range(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }
    }

    public static class Log
    {
        public static void i(object msg)
        {
            Console.Error.WriteLine("[I] " + msg);
        }

        public static void w(object msg)
        {
            Console.Error.WriteLine("[W] " + msg);
        }

        public static void e(object msg)
        {
            Console.Error.WriteLine("[E] " + msg);
        }
    }
}
