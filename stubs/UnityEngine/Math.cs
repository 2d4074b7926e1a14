// Stand-in for the Unity engine's UnityEngine API: vectors, quaternions, colours, Rect, Mathf, Random
// (no renderer; the host drives frames).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Value types and math helpers that follow Unity's formulas, computed with System.Math in
    /// single precision. Quaternion builds and reads Euler angles in Unity's Z, then X, then Y
    /// order, and rotates vectors for Affine. Affine composes position, rotation and scale into
    /// basis columns and a translation, and can invert the result. Random draws every value from
    /// one shared System.Random.
    /// </summary>
    public struct Vector2
    {
        public float x, y;

        public Vector2(float pX, float pY) { x = pX; y = pY; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public float sqrMagnitude { get { return x * x + y * y; } }

        public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
        public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
        public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
        public static bool operator ==(Vector2 pA, Vector2 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 pA, Vector2 pB) { return !(pA == pB); }
        public static implicit operator Vector3(Vector2 pV) { return new Vector3(pV.x, pV.y, 0f); }

        public override bool Equals(object pOther) { return pOther is Vector2 && ((Vector3)this).Equals((Vector3)(Vector2)pOther); }
        public override int GetHashCode() { return ((Vector3)this).GetHashCode(); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { float tM = magnitude; return tM > 1e-5f ? this / tM : zero; } }

        public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT) { return pA + (pB - pA) * Mathf.Clamp01(pT); }
        public static float Distance(Vector3 pA, Vector3 pB) { return (pA - pB).magnitude; }
        public static float Dot(Vector3 pA, Vector3 pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z; }
        public static Vector3 Cross(Vector3 pA, Vector3 pB)
        {
            return new Vector3(pA.y * pB.z - pA.z * pB.y, pA.z * pB.x - pA.x * pB.z, pA.x * pB.y - pA.y * pB.x);
        }
        public static Vector3 Scale(Vector3 pA, Vector3 pB) { return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z); }

        public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
        public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
        public static Vector3 operator -(Vector3 pA) { return new Vector3(-pA.x, -pA.y, -pA.z); }
        public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator *(float pD, Vector3 pA) { return pA * pD; }
        public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }
        public static bool operator ==(Vector3 pA, Vector3 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 pA, Vector3 pB) { return !(pA == pB); }

        public override bool Equals(object pOther)
        {
            return pOther is Vector3 && x.Equals(((Vector3)pOther).x) && y.Equals(((Vector3)pOther).y) && z.Equals(((Vector3)pOther).z);
        }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// Unity's order: about Z, then X, then Y (q = qY * qX * qZ), degrees.
        public static Quaternion Euler(float pX, float pY, float pZ)
        {
            return AngleAxis(pY, Vector3.up) * AngleAxis(pX, Vector3.right) * AngleAxis(pZ, Vector3.forward);
        }
        public static Quaternion Euler(Vector3 pEuler) { return Euler(pEuler.x, pEuler.y, pEuler.z); }

        public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
        {
            Vector3 tN = pAxis.normalized;
            double tHalf = pAngle * Mathf.Deg2Rad * 0.5;
            float tS = (float)Math.Sin(tHalf);
            return new Quaternion(tN.x * tS, tN.y * tS, tN.z * tS, (float)Math.Cos(tHalf));
        }

        /// Read from the rotation matrix of qY*qX*qZ: m12 = -sin x, m02/m22 give y, m10/m11 give z.
        public Vector3 eulerAngles
        {
            get
            {
                Vector3 tX = this * Vector3.right, tY = this * Vector3.up, tZ = this * Vector3.forward;
                float tSx = Mathf.Clamp(-tZ.y, -1f, 1f), tAy, tAz;
                if (Math.Abs(tSx) < 0.9999f) { tAy = Mathf.Atan2(tZ.x, tZ.z); tAz = Mathf.Atan2(tX.y, tY.y); }
                else { tAy = Mathf.Atan2(-tX.z, tX.x); tAz = 0f; }
                return new Vector3(Wrap((float)Math.Asin(tSx)), Wrap(tAy), Wrap(tAz));
            }
            set { this = Euler(value); }
        }

        private static float Wrap(float pRad)
        {
            float tDeg = (pRad * Mathf.Rad2Deg) % 360f;
            if (tDeg < 0f) tDeg += 360f;
            return tDeg >= 360f ? 0f : tDeg;
        }

        public static Quaternion Inverse(Quaternion pQ)
        {
            float tN = Dot(pQ, pQ);
            return tN < 1e-12f ? identity : new Quaternion(-pQ.x / tN, -pQ.y / tN, -pQ.z / tN, pQ.w / tN);
        }

        public static float Dot(Quaternion pA, Quaternion pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z + pA.w * pB.w; }

        internal static Quaternion Normalize(Quaternion pQ)
        {
            float tN = (float)Math.Sqrt(Dot(pQ, pQ));
            return tN < 1e-12f ? identity : new Quaternion(pQ.x / tN, pQ.y / tN, pQ.z / tN, pQ.w / tN);
        }

        /// Yaw and pitch from pForward, then the roll about it that brings the up axis closest to pUp.
        public static Quaternion LookRotation(Vector3 pForward, Vector3 pUp)
        {
            Vector3 tF = pForward.normalized;
            if (tF.sqrMagnitude < 1e-10f) return identity;
            Quaternion tQ = Euler(-(float)Math.Asin(Mathf.Clamp(tF.y, -1f, 1f)) * Mathf.Rad2Deg, Mathf.Atan2(tF.x, tF.z) * Mathf.Rad2Deg, 0f);
            Vector3 tUp = tQ * Vector3.up, tWant = pUp - tF * Vector3.Dot(pUp, tF);
            if (tWant.sqrMagnitude < 1e-10f) return tQ;
            float tRoll = Mathf.Atan2(Vector3.Dot(Vector3.Cross(tUp, tWant), tF), Vector3.Dot(tUp, tWant)) * Mathf.Rad2Deg;
            return AngleAxis(tRoll, tF) * tQ;
        }

        public static Quaternion operator *(Quaternion pA, Quaternion pB)
        {
            return new Quaternion(pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y, pA.w * pB.y + pA.y * pB.w + pA.z * pB.x - pA.x * pB.z,
                pA.w * pB.z + pA.z * pB.w + pA.x * pB.y - pA.y * pB.x, pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
        }

        public static Vector3 operator *(Quaternion pQ, Vector3 pV)
        {
            Vector3 tU = new Vector3(pQ.x, pQ.y, pQ.z), tT = 2f * Vector3.Cross(tU, pV);
            return pV + pQ.w * tT + Vector3.Cross(tU, tT);
        }
    }

    /// An affine map: basis columns X, Y, Z and translation T (what Transform composes through its parents).
    internal struct Affine
    {
        public Vector3 X, Y, Z, T;

        public static Affine TRS(Vector3 pPos, Quaternion pRot, Vector3 pScale)
        {
            return new Affine { X = pRot * Vector3.right * pScale.x, Y = pRot * Vector3.up * pScale.y, Z = pRot * Vector3.forward * pScale.z, T = pPos };
        }
        public Vector3 Vector(Vector3 pV) { return X * pV.x + Y * pV.y + Z * pV.z; }
        public Vector3 Point(Vector3 pP) { return Vector(pP) + T; }
        public static Affine operator *(Affine pA, Affine pB)
        {
            return new Affine { X = pA.Vector(pB.X), Y = pA.Vector(pB.Y), Z = pA.Vector(pB.Z), T = pA.Point(pB.T) };
        }
        /// Rows of the inverse basis are the cross products over the determinant.
        public Affine Inverse()
        {
            Vector3 tR0 = Vector3.Cross(Y, Z), tR1 = Vector3.Cross(Z, X), tR2 = Vector3.Cross(X, Y);
            float tDet = Vector3.Dot(X, tR0);
            if (Math.Abs(tDet) < 1e-20f) return new Affine();
            tR0 /= tDet; tR1 /= tDet; tR2 /= tDet;
            Affine tI = new Affine { X = new Vector3(tR0.x, tR1.x, tR2.x), Y = new Vector3(tR0.y, tR1.y, tR2.y), Z = new Vector3(tR0.z, tR1.z, tR2.z) };
            tI.T = -tI.Vector(T);
            return tI;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float pR, float pG, float pB, float pA) { r = pR; g = pG; b = pB; a = pA; }
        public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1f) { }

        /// <summary>
        /// Any index other than 0, 1 or 2 returns a here, whereas Unity's Color indexer throws an
        /// IndexOutOfRangeException for an index outside 0 to 3.
        /// </summary>
        public float this[int pI] { get { return pI == 0 ? r : pI == 1 ? g : pI == 2 ? b : a; } }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }

        public static Color Lerp(Color pA, Color pB, float pT) { pT = Mathf.Clamp01(pT); return pA + (pB - pA) * pT; }

        public static Color operator +(Color pA, Color pB) { return new Color(pA.r + pB.r, pA.g + pB.g, pA.b + pB.b, pA.a + pB.a); }
        public static Color operator -(Color pA, Color pB) { return new Color(pA.r - pB.r, pA.g - pB.g, pA.b - pB.b, pA.a - pB.a); }
        public static Color operator *(Color pA, float pB) { return new Color(pA.r * pB, pA.g * pB, pA.b * pB, pA.a * pB); }

        /// <summary>
        /// Equality here compares HashCode.Combine of the four components rather than the
        /// components themselves, which is what Unity's Color.Equals compares.
        /// </summary>
        public override bool Equals(object pOther) { return pOther is Color && GetHashCode() == pOther.GetHashCode(); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float pX, float pY, float pWidth, float pHeight) { x = pX; y = pY; width = pWidth; height = pHeight; }

        public void Set(float pX, float pY, float pWidth, float pHeight) { this = new Rect(pX, pY, pWidth, pHeight); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float pF) { return (float)Math.Sin(pF); }
        public static float Atan(float pF) { return (float)Math.Atan(pF); }
        public static float Atan2(float pY, float pX) { return (float)Math.Atan2(pY, pX); }
        public static float Sqrt(float pF) { return (float)Math.Sqrt(pF); }
        public static float Pow(float pF, float pP) { return (float)Math.Pow(pF, pP); }
        public static float Abs(float pF) { return Math.Abs(pF); }
        public static float Round(float pF) { return (float)Math.Round(pF); }
        public static float Sign(float pF) { return pF >= 0f ? 1f : -1f; }
        public static int Min(int pA, int pB) { return pA < pB ? pA : pB; }
        public static float Max(float pA, float pB) { return pA > pB ? pA : pB; }
        public static int Max(int pA, int pB) { return pA > pB ? pA : pB; }
        public static int FloorToInt(float pF) { return (int)Math.Floor(pF); }
        public static int CeilToInt(float pF) { return (int)Math.Ceiling(pF); }
        public static int RoundToInt(float pF) { return (int)Math.Round(pF); }
        public static float Clamp(float pV, float pMin, float pMax) { return pV < pMin ? pMin : pV > pMax ? pMax : pV; }
        public static int Clamp(int pV, int pMin, int pMax) { return pV < pMin ? pMin : pV > pMax ? pMax : pV; }
        public static float Clamp01(float pV) { return Clamp(pV, 0f, 1f); }
    }

    public static class Random
    {
        private static System.Random sRandom = new System.Random();

        /// Max exclusive (min when max <= min).
        public static int Range(int pMin, int pMax) { return pMax <= pMin ? pMin : sRandom.Next(pMin, pMax); }
        /// Both ends inclusive.
        public static float Range(float pMin, float pMax) { return pMin + (pMax - pMin) * value; }
        public static float value { get { return (float)(sRandom.Next(0, 16777217) / 16777216.0); } }
    }
}
