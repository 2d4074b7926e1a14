// Stand-in for the Unity engine's UnityEngine API: vectors, quaternions, matrices, colours, Rect, Bounds, Mathf,
// Random (no renderer; the host drives frames).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float pX, float pY) { x = pX; y = pY; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 down { get { return new Vector2(0f, -1f); } }
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }

        public float this[int pIndex]
        {
            get { return pIndex == 0 ? x : y; }
            set { if (pIndex == 0) x = value; else y = value; }
        }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public Vector2 normalized { get { float tM = magnitude; return tM > 1e-5f ? this / tM : zero; } }

        public void Set(float pX, float pY) { x = pX; y = pY; }
        public void Normalize() { this = normalized; }

        public static Vector2 Lerp(Vector2 pA, Vector2 pB, float pT) { pT = Mathf.Clamp01(pT); return pA + (pB - pA) * pT; }
        public static float Distance(Vector2 pA, Vector2 pB) { return (pA - pB).magnitude; }
        public static float Dot(Vector2 pA, Vector2 pB) { return pA.x * pB.x + pA.y * pB.y; }
        public static Vector2 Scale(Vector2 pA, Vector2 pB) { return new Vector2(pA.x * pB.x, pA.y * pB.y); }
        public static Vector2 Min(Vector2 pA, Vector2 pB) { return new Vector2(Math.Min(pA.x, pB.x), Math.Min(pA.y, pB.y)); }
        public static Vector2 Max(Vector2 pA, Vector2 pB) { return new Vector2(Math.Max(pA.x, pB.x), Math.Max(pA.y, pB.y)); }
        public static float Angle(Vector2 pFrom, Vector2 pTo) { return Vector3.Angle(pFrom, pTo); }
        public static Vector2 MoveTowards(Vector2 pCurrent, Vector2 pTarget, float pMaxDelta)
        {
            return Vector3.MoveTowards(pCurrent, pTarget, pMaxDelta);
        }

        public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
        public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
        public static Vector2 operator -(Vector2 pA) { return new Vector2(-pA.x, -pA.y); }
        public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
        public static Vector2 operator *(float pD, Vector2 pA) { return new Vector2(pA.x * pD, pA.y * pD); }
        public static Vector2 operator /(Vector2 pA, float pD) { return new Vector2(pA.x / pD, pA.y / pD); }
        public static bool operator ==(Vector2 pA, Vector2 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector2 pA, Vector2 pB) { return !(pA == pB); }
        public static implicit operator Vector3(Vector2 pV) { return new Vector3(pV.x, pV.y, 0f); }
        public static implicit operator Vector2(Vector3 pV) { return new Vector2(pV.x, pV.y); }

        public override bool Equals(object pOther) { return pOther is Vector2 && x.Equals(((Vector2)pOther).x) && y.Equals(((Vector2)pOther).y); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
        public Vector3(float pX, float pY) { x = pX; y = pY; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

        public float this[int pIndex]
        {
            get { return pIndex == 0 ? x : pIndex == 1 ? y : z; }
            set { if (pIndex == 0) x = value; else if (pIndex == 1) y = value; else z = value; }
        }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public Vector3 normalized { get { float tM = magnitude; return tM > 1e-5f ? this / tM : zero; } }

        public void Set(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
        public void Normalize() { this = normalized; }
        public void Scale(Vector3 pScale) { x *= pScale.x; y *= pScale.y; z *= pScale.z; }

        public static Vector3 Normalize(Vector3 pV) { return pV.normalized; }
        public static Vector3 Lerp(Vector3 pA, Vector3 pB, float pT) { pT = Mathf.Clamp01(pT); return pA + (pB - pA) * pT; }
        public static Vector3 LerpUnclamped(Vector3 pA, Vector3 pB, float pT) { return pA + (pB - pA) * pT; }
        public static float Distance(Vector3 pA, Vector3 pB) { return (pA - pB).magnitude; }
        public static float Dot(Vector3 pA, Vector3 pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z; }
        public static Vector3 Cross(Vector3 pA, Vector3 pB)
        {
            return new Vector3(pA.y * pB.z - pA.z * pB.y, pA.z * pB.x - pA.x * pB.z, pA.x * pB.y - pA.y * pB.x);
        }
        public static Vector3 Scale(Vector3 pA, Vector3 pB) { return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z); }
        public static Vector3 Min(Vector3 pA, Vector3 pB) { return new Vector3(Math.Min(pA.x, pB.x), Math.Min(pA.y, pB.y), Math.Min(pA.z, pB.z)); }
        public static Vector3 Max(Vector3 pA, Vector3 pB) { return new Vector3(Math.Max(pA.x, pB.x), Math.Max(pA.y, pB.y), Math.Max(pA.z, pB.z)); }
        public static Vector3 Project(Vector3 pV, Vector3 pNormal)
        {
            float tSqr = Dot(pNormal, pNormal);
            return tSqr < 1e-12f ? zero : pNormal * (Dot(pV, pNormal) / tSqr);
        }
        public static Vector3 Reflect(Vector3 pDir, Vector3 pNormal) { return pDir - 2f * Dot(pNormal, pDir) * pNormal; }
        public static Vector3 ClampMagnitude(Vector3 pV, float pMax) { return pV.sqrMagnitude > pMax * pMax ? pV.normalized * pMax : pV; }
        public static float Angle(Vector3 pFrom, Vector3 pTo)
        {
            float tD = (float)Math.Sqrt(pFrom.sqrMagnitude * pTo.sqrMagnitude);
            return tD < 1e-15f ? 0f : (float)Math.Acos(Mathf.Clamp(Dot(pFrom, pTo) / tD, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static Vector3 MoveTowards(Vector3 pCurrent, Vector3 pTarget, float pMaxDelta)
        {
            Vector3 tD = pTarget - pCurrent;
            float tM = tD.magnitude;
            return tM <= pMaxDelta || tM < 1e-12f ? pTarget : pCurrent + tD / tM * pMaxDelta;
        }

        public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
        public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
        public static Vector3 operator -(Vector3 pA) { return new Vector3(-pA.x, -pA.y, -pA.z); }
        public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator *(float pD, Vector3 pA) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
        public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }
        public static bool operator ==(Vector3 pA, Vector3 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector3 pA, Vector3 pB) { return !(pA == pB); }

        public override bool Equals(object pOther)
        {
            if (!(pOther is Vector3)) return false;
            Vector3 tO = (Vector3)pOther;
            return x.Equals(tO.x) && y.Equals(tO.y) && z.Equals(tO.z);
        }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }
        public Vector4(float pX, float pY, float pZ) : this(pX, pY, pZ, 0f) { }

        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
        public static Vector4 one { get { return new Vector4(1f, 1f, 1f, 1f); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

        public static Vector4 operator +(Vector4 pA, Vector4 pB) { return new Vector4(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z, pA.w + pB.w); }
        public static Vector4 operator -(Vector4 pA, Vector4 pB) { return new Vector4(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z, pA.w - pB.w); }
        public static Vector4 operator *(Vector4 pA, float pD) { return new Vector4(pA.x * pD, pA.y * pD, pA.z * pD, pA.w * pD); }
        public static bool operator ==(Vector4 pA, Vector4 pB) { return (pA - pB).sqrMagnitude < 9.99999944E-11f; }
        public static bool operator !=(Vector4 pA, Vector4 pB) { return !(pA == pB); }
        public static implicit operator Vector4(Vector3 pV) { return new Vector4(pV.x, pV.y, pV.z, 0f); }
        public static implicit operator Vector3(Vector4 pV) { return new Vector3(pV.x, pV.y, pV.z); }
        public static implicit operator Vector4(Vector2 pV) { return new Vector4(pV.x, pV.y, 0f, 0f); }

        public override bool Equals(object pOther) { return pOther is Vector4 && this == (Vector4)pOther; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// Unity order: rotate about Z, then X, then Y (q = qY * qX * qZ).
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

        public Vector3 eulerAngles
        {
            get
            {
                Matrix4x4 tM = Matrix4x4.Rotate(this);
                float tSx = Mathf.Clamp(-tM.m12, -1f, 1f);
                float tX = (float)Math.Asin(tSx);
                float tY, tZ;
                if (Math.Abs(tSx) < 0.9999f)
                {
                    tY = (float)Math.Atan2(tM.m02, tM.m22);
                    tZ = (float)Math.Atan2(tM.m10, tM.m11);
                }
                else
                {
                    tY = (float)Math.Atan2(-tM.m20, tM.m00);
                    tZ = 0f;
                }
                return new Vector3(Wrap(tX * Mathf.Rad2Deg), Wrap(tY * Mathf.Rad2Deg), Wrap(tZ * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        private static float Wrap(float pDeg)
        {
            pDeg %= 360f;
            if (pDeg < 0f) pDeg += 360f;
            return pDeg >= 360f ? 0f : pDeg;
        }

        public static Quaternion Inverse(Quaternion pQ)
        {
            float tN = pQ.x * pQ.x + pQ.y * pQ.y + pQ.z * pQ.z + pQ.w * pQ.w;
            if (tN < 1e-12f) return identity;
            return new Quaternion(-pQ.x / tN, -pQ.y / tN, -pQ.z / tN, pQ.w / tN);
        }

        public static float Dot(Quaternion pA, Quaternion pB) { return pA.x * pB.x + pA.y * pB.y + pA.z * pB.z + pA.w * pB.w; }

        public static float Angle(Quaternion pA, Quaternion pB)
        {
            float tD = Math.Min(Math.Abs(Dot(pA, pB)), 1f);
            return tD > 0.999999f ? 0f : (float)Math.Acos(tD) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Normalize(Quaternion pQ)
        {
            float tN = (float)Math.Sqrt(Dot(pQ, pQ));
            return tN < 1e-12f ? identity : new Quaternion(pQ.x / tN, pQ.y / tN, pQ.z / tN, pQ.w / tN);
        }

        public static Quaternion LookRotation(Vector3 pForward) { return LookRotation(pForward, Vector3.up); }

        public static Quaternion LookRotation(Vector3 pForward, Vector3 pUp)
        {
            Vector3 tZ = pForward.normalized;
            if (tZ.sqrMagnitude < 1e-10f) return identity;
            Vector3 tX = Vector3.Cross(pUp, tZ);
            if (tX.sqrMagnitude < 1e-10f) tX = Vector3.Cross(Math.Abs(tZ.y) < 0.9f ? Vector3.up : Vector3.right, tZ);
            tX = tX.normalized;
            Vector3 tY = Vector3.Cross(tZ, tX);
            return FromBasis(tX, tY, tZ);
        }

        internal static Quaternion FromBasis(Vector3 pX, Vector3 pY, Vector3 pZ)
        {
            float tTrace = pX.x + pY.y + pZ.z;
            Quaternion tQ;
            if (tTrace > 0f)
            {
                float tS = (float)Math.Sqrt(tTrace + 1f) * 2f;
                tQ = new Quaternion((pY.z - pZ.y) / tS, (pZ.x - pX.z) / tS, (pX.y - pY.x) / tS, 0.25f * tS);
            }
            else if (pX.x > pY.y && pX.x > pZ.z)
            {
                float tS = (float)Math.Sqrt(1f + pX.x - pY.y - pZ.z) * 2f;
                tQ = new Quaternion(0.25f * tS, (pY.x + pX.y) / tS, (pZ.x + pX.z) / tS, (pY.z - pZ.y) / tS);
            }
            else if (pY.y > pZ.z)
            {
                float tS = (float)Math.Sqrt(1f + pY.y - pX.x - pZ.z) * 2f;
                tQ = new Quaternion((pY.x + pX.y) / tS, 0.25f * tS, (pZ.y + pY.z) / tS, (pZ.x - pX.z) / tS);
            }
            else
            {
                float tS = (float)Math.Sqrt(1f + pZ.z - pX.x - pY.y) * 2f;
                tQ = new Quaternion((pZ.x + pX.z) / tS, (pZ.y + pY.z) / tS, 0.25f * tS, (pX.y - pY.x) / tS);
            }
            return Normalize(tQ);
        }

        public static Quaternion FromToRotation(Vector3 pFrom, Vector3 pTo)
        {
            Vector3 tA = pFrom.normalized, tB = pTo.normalized;
            float tD = Vector3.Dot(tA, tB);
            if (tD > 0.999999f) return identity;
            if (tD < -0.999999f)
            {
                Vector3 tAxis = Vector3.Cross(Vector3.right, tA);
                if (tAxis.sqrMagnitude < 1e-6f) tAxis = Vector3.Cross(Vector3.up, tA);
                return AngleAxis(180f, tAxis);
            }
            Vector3 tC = Vector3.Cross(tA, tB);
            return Normalize(new Quaternion(tC.x, tC.y, tC.z, 1f + tD));
        }

        public static Quaternion Slerp(Quaternion pA, Quaternion pB, float pT) { return SlerpUnclamped(pA, pB, Mathf.Clamp01(pT)); }

        public static Quaternion SlerpUnclamped(Quaternion pA, Quaternion pB, float pT)
        {
            float tD = Dot(pA, pB);
            if (tD < 0f) { pB = new Quaternion(-pB.x, -pB.y, -pB.z, -pB.w); tD = -tD; }
            if (tD > 0.9995f) return Lerp(pA, pB, pT);
            double tTheta = Math.Acos(tD), tSin = Math.Sin(tTheta);
            float tWa = (float)(Math.Sin((1 - pT) * tTheta) / tSin), tWb = (float)(Math.Sin(pT * tTheta) / tSin);
            return new Quaternion(pA.x * tWa + pB.x * tWb, pA.y * tWa + pB.y * tWb, pA.z * tWa + pB.z * tWb, pA.w * tWa + pB.w * tWb);
        }

        public static Quaternion Lerp(Quaternion pA, Quaternion pB, float pT)
        {
            pT = Mathf.Clamp01(pT);
            if (Dot(pA, pB) < 0f) pB = new Quaternion(-pB.x, -pB.y, -pB.z, -pB.w);
            return Normalize(new Quaternion(pA.x + (pB.x - pA.x) * pT, pA.y + (pB.y - pA.y) * pT, pA.z + (pB.z - pA.z) * pT, pA.w + (pB.w - pA.w) * pT));
        }

        public static Quaternion RotateTowards(Quaternion pFrom, Quaternion pTo, float pMaxDegrees)
        {
            float tAngle = Angle(pFrom, pTo);
            return tAngle < 1e-6f ? pTo : SlerpUnclamped(pFrom, pTo, Math.Min(1f, pMaxDegrees / tAngle));
        }

        public static Quaternion operator *(Quaternion pA, Quaternion pB)
        {
            return new Quaternion(
                pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
                pA.w * pB.y + pA.y * pB.w + pA.z * pB.x - pA.x * pB.z,
                pA.w * pB.z + pA.z * pB.w + pA.x * pB.y - pA.y * pB.x,
                pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
        }

        public static Vector3 operator *(Quaternion pQ, Vector3 pV)
        {
            Vector3 tU = new Vector3(pQ.x, pQ.y, pQ.z);
            Vector3 tT = 2f * Vector3.Cross(tU, pV);
            return pV + pQ.w * tT + Vector3.Cross(tU, tT);
        }

        public static bool operator ==(Quaternion pA, Quaternion pB) { return Dot(pA, pB) > 0.999999f; }
        public static bool operator !=(Quaternion pA, Quaternion pB) { return !(pA == pB); }

        public override bool Equals(object pOther)
        {
            if (!(pOther is Quaternion)) return false;
            Quaternion tO = (Quaternion)pOther;
            return x.Equals(tO.x) && y.Equals(tO.y) && z.Equals(tO.z) && w.Equals(tO.w);
        }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }

    /// Row/column fields mRC as in Unity; affine use only (inverse assumes the last row is 0 0 0 1).
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get { Matrix4x4 tM = new Matrix4x4(); tM.m00 = tM.m11 = tM.m22 = tM.m33 = 1f; return tM; }
        }

        public static Matrix4x4 Rotate(Quaternion pQ)
        {
            float tX = pQ.x * 2f, tY = pQ.y * 2f, tZ = pQ.z * 2f;
            float tXx = pQ.x * tX, tYy = pQ.y * tY, tZz = pQ.z * tZ, tXy = pQ.x * tY, tXz = pQ.x * tZ, tYz = pQ.y * tZ;
            float tWx = pQ.w * tX, tWy = pQ.w * tY, tWz = pQ.w * tZ;
            Matrix4x4 tM = identity;
            tM.m00 = 1f - (tYy + tZz); tM.m01 = tXy - tWz; tM.m02 = tXz + tWy;
            tM.m10 = tXy + tWz; tM.m11 = 1f - (tXx + tZz); tM.m12 = tYz - tWx;
            tM.m20 = tXz - tWy; tM.m21 = tYz + tWx; tM.m22 = 1f - (tXx + tYy);
            return tM;
        }

        public static Matrix4x4 TRS(Vector3 pPos, Quaternion pRot, Vector3 pScale)
        {
            Matrix4x4 tM = Rotate(pRot);
            tM.m00 *= pScale.x; tM.m10 *= pScale.x; tM.m20 *= pScale.x;
            tM.m01 *= pScale.y; tM.m11 *= pScale.y; tM.m21 *= pScale.y;
            tM.m02 *= pScale.z; tM.m12 *= pScale.z; tM.m22 *= pScale.z;
            tM.m03 = pPos.x; tM.m13 = pPos.y; tM.m23 = pPos.z;
            return tM;
        }

        public Matrix4x4 inverse
        {
            get
            {
                float tDet = m00 * (m11 * m22 - m12 * m21) - m01 * (m10 * m22 - m12 * m20) + m02 * (m10 * m21 - m11 * m20);
                if (Math.Abs(tDet) < 1e-20f) return new Matrix4x4();
                float tI = 1f / tDet;
                Matrix4x4 tR = identity;
                tR.m00 = (m11 * m22 - m12 * m21) * tI; tR.m01 = (m02 * m21 - m01 * m22) * tI; tR.m02 = (m01 * m12 - m02 * m11) * tI;
                tR.m10 = (m12 * m20 - m10 * m22) * tI; tR.m11 = (m00 * m22 - m02 * m20) * tI; tR.m12 = (m02 * m10 - m00 * m12) * tI;
                tR.m20 = (m10 * m21 - m11 * m20) * tI; tR.m21 = (m01 * m20 - m00 * m21) * tI; tR.m22 = (m00 * m11 - m01 * m10) * tI;
                tR.m03 = -(tR.m00 * m03 + tR.m01 * m13 + tR.m02 * m23);
                tR.m13 = -(tR.m10 * m03 + tR.m11 * m13 + tR.m12 * m23);
                tR.m23 = -(tR.m20 * m03 + tR.m21 * m13 + tR.m22 * m23);
                return tR;
            }
        }

        public Vector3 MultiplyPoint3x4(Vector3 pP)
        {
            return new Vector3(m00 * pP.x + m01 * pP.y + m02 * pP.z + m03, m10 * pP.x + m11 * pP.y + m12 * pP.z + m13,
                m20 * pP.x + m21 * pP.y + m22 * pP.z + m23);
        }

        public Vector3 MultiplyPoint(Vector3 pP) { return MultiplyPoint3x4(pP); }

        public Vector3 MultiplyVector(Vector3 pV)
        {
            return new Vector3(m00 * pV.x + m01 * pV.y + m02 * pV.z, m10 * pV.x + m11 * pV.y + m12 * pV.z, m20 * pV.x + m21 * pV.y + m22 * pV.z);
        }

        public Vector4 GetColumn(int pI)
        {
            return pI == 0 ? new Vector4(m00, m10, m20, m30) : pI == 1 ? new Vector4(m01, m11, m21, m31)
                : pI == 2 ? new Vector4(m02, m12, m22, m32) : new Vector4(m03, m13, m23, m33);
        }

        public static Matrix4x4 operator *(Matrix4x4 pA, Matrix4x4 pB)
        {
            float[] tA = pA.ToArray(), tB = pB.ToArray(), tR = new float[16];
            for (int tRow = 0; tRow < 4; tRow++)
            {
                for (int tCol = 0; tCol < 4; tCol++)
                {
                    float tSum = 0f;
                    for (int tK = 0; tK < 4; tK++) tSum += tA[tRow * 4 + tK] * tB[tK * 4 + tCol];
                    tR[tRow * 4 + tCol] = tSum;
                }
            }
            return FromArray(tR);
        }

        private float[] ToArray() { return new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 }; }

        private static Matrix4x4 FromArray(float[] pA)
        {
            return new Matrix4x4
            {
                m00 = pA[0], m01 = pA[1], m02 = pA[2], m03 = pA[3], m10 = pA[4], m11 = pA[5], m12 = pA[6], m13 = pA[7],
                m20 = pA[8], m21 = pA[9], m22 = pA[10], m23 = pA[11], m30 = pA[12], m31 = pA[13], m32 = pA[14], m33 = pA[15]
            };
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float pR, float pG, float pB, float pA) { r = pR; g = pG; b = pB; a = pA; }
        public Color(float pR, float pG, float pB) : this(pR, pG, pB, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return gray; } }

        public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }
        public float this[int pIndex]
        {
            get { return pIndex == 0 ? r : pIndex == 1 ? g : pIndex == 2 ? b : a; }
            set { if (pIndex == 0) r = value; else if (pIndex == 1) g = value; else if (pIndex == 2) b = value; else a = value; }
        }

        public static Color Lerp(Color pA, Color pB, float pT) { return LerpUnclamped(pA, pB, Mathf.Clamp01(pT)); }
        public static Color LerpUnclamped(Color pA, Color pB, float pT)
        {
            return new Color(pA.r + (pB.r - pA.r) * pT, pA.g + (pB.g - pA.g) * pT, pA.b + (pB.b - pA.b) * pT, pA.a + (pB.a - pA.a) * pT);
        }

        public static Color operator +(Color pA, Color pB) { return new Color(pA.r + pB.r, pA.g + pB.g, pA.b + pB.b, pA.a + pB.a); }
        public static Color operator -(Color pA, Color pB) { return new Color(pA.r - pB.r, pA.g - pB.g, pA.b - pB.b, pA.a - pB.a); }
        public static Color operator *(Color pA, Color pB) { return new Color(pA.r * pB.r, pA.g * pB.g, pA.b * pB.b, pA.a * pB.a); }
        public static Color operator *(Color pA, float pB) { return new Color(pA.r * pB, pA.g * pB, pA.b * pB, pA.a * pB); }
        public static Color operator *(float pB, Color pA) { return pA * pB; }
        public static Color operator /(Color pA, float pB) { return new Color(pA.r / pB, pA.g / pB, pA.b / pB, pA.a / pB); }
        public static bool operator ==(Color pA, Color pB) { return (Vector4)pA == (Vector4)pB; }
        public static bool operator !=(Color pA, Color pB) { return !(pA == pB); }
        public static implicit operator Vector4(Color pC) { return new Vector4(pC.r, pC.g, pC.b, pC.a); }
        public static implicit operator Color(Vector4 pV) { return new Color(pV.x, pV.y, pV.z, pV.w); }

        public override bool Equals(object pOther) { return pOther is Color && this == (Color)pOther; }
        public override int GetHashCode() { return ((Vector4)this).GetHashCode(); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte pR, byte pG, byte pB, byte pA) { r = pR; g = pG; b = pB; a = pA; }

        public static implicit operator Color32(Color pC)
        {
            return new Color32(ToByte(pC.r), ToByte(pC.g), ToByte(pC.b), ToByte(pC.a));
        }
        public static implicit operator Color(Color32 pC) { return new Color(pC.r / 255f, pC.g / 255f, pC.b / 255f, pC.a / 255f); }

        private static byte ToByte(float pV) { return (byte)Math.Round(Mathf.Clamp01(pV) * 255f); }
        public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
    }

    public struct Rect
    {
        private float mX, mY, mWidth, mHeight;

        public Rect(float pX, float pY, float pWidth, float pHeight) { mX = pX; mY = pY; mWidth = pWidth; mHeight = pHeight; }
        public Rect(Vector2 pPosition, Vector2 pSize) : this(pPosition.x, pPosition.y, pSize.x, pSize.y) { }

        public float x { get { return mX; } set { mX = value; } }
        public float y { get { return mY; } set { mY = value; } }
        public float width { get { return mWidth; } set { mWidth = value; } }
        public float height { get { return mHeight; } set { mHeight = value; } }
        public float xMin { get { return mX; } set { float tMax = xMax; mX = value; mWidth = tMax - mX; } }
        public float yMin { get { return mY; } set { float tMax = yMax; mY = value; mHeight = tMax - mY; } }
        public float xMax { get { return mX + mWidth; } set { mWidth = value - mX; } }
        public float yMax { get { return mY + mHeight; } set { mHeight = value - mY; } }
        public Vector2 position { get { return new Vector2(mX, mY); } set { mX = value.x; mY = value.y; } }
        public Vector2 size { get { return new Vector2(mWidth, mHeight); } set { mWidth = value.x; mHeight = value.y; } }
        public Vector2 center
        {
            get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); }
            set { mX = value.x - mWidth / 2f; mY = value.y - mHeight / 2f; }
        }

        public void Set(float pX, float pY, float pWidth, float pHeight) { mX = pX; mY = pY; mWidth = pWidth; mHeight = pHeight; }
        public static Rect MinMaxRect(float pXMin, float pYMin, float pXMax, float pYMax) { return new Rect(pXMin, pYMin, pXMax - pXMin, pYMax - pYMin); }
        public bool Contains(Vector2 pPoint) { return pPoint.x >= xMin && pPoint.x < xMax && pPoint.y >= yMin && pPoint.y < yMax; }
        public bool Contains(Vector3 pPoint) { return Contains((Vector2)pPoint); }
        public bool Overlaps(Rect pOther) { return pOther.xMax > xMin && pOther.xMin < xMax && pOther.yMax > yMin && pOther.yMin < yMax; }

        public static bool operator ==(Rect pA, Rect pB) { return pA.mX == pB.mX && pA.mY == pB.mY && pA.mWidth == pB.mWidth && pA.mHeight == pB.mHeight; }
        public static bool operator !=(Rect pA, Rect pB) { return !(pA == pB); }
        public override bool Equals(object pOther) { return pOther is Rect && this == (Rect)pOther; }
        public override int GetHashCode() { return mX.GetHashCode() ^ (mWidth.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mHeight.GetHashCode() >> 1); }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 pCenter, Vector3 pSize) { center = pCenter; extents = pSize * 0.5f; }

        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 pMin, Vector3 pMax) { extents = (pMax - pMin) * 0.5f; center = pMin + extents; }
        public void Encapsulate(Vector3 pPoint) { SetMinMax(Vector3.Min(min, pPoint), Vector3.Max(max, pPoint)); }
        public void Encapsulate(Bounds pBounds) { Encapsulate(pBounds.min); Encapsulate(pBounds.max); }
        public void Expand(float pAmount) { extents += new Vector3(pAmount, pAmount, pAmount) * 0.5f; }
        public bool Contains(Vector3 pPoint)
        {
            Vector3 tMin = min, tMax = max;
            return pPoint.x >= tMin.x && pPoint.x <= tMax.x && pPoint.y >= tMin.y && pPoint.y <= tMax.y && pPoint.z >= tMin.z && pPoint.z <= tMax.z;
        }
        public bool Intersects(Bounds pOther)
        {
            Vector3 tMin = min, tMax = max, tOMin = pOther.min, tOMax = pOther.max;
            return tMin.x <= tOMax.x && tMax.x >= tOMin.x && tMin.y <= tOMax.y && tMax.y >= tOMin.y && tMin.z <= tOMax.z && tMax.z >= tOMin.z;
        }
        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float pF) { return (float)Math.Sin(pF); }
        public static float Cos(float pF) { return (float)Math.Cos(pF); }
        public static float Tan(float pF) { return (float)Math.Tan(pF); }
        public static float Asin(float pF) { return (float)Math.Asin(pF); }
        public static float Acos(float pF) { return (float)Math.Acos(pF); }
        public static float Atan(float pF) { return (float)Math.Atan(pF); }
        public static float Atan2(float pY, float pX) { return (float)Math.Atan2(pY, pX); }
        public static float Sqrt(float pF) { return (float)Math.Sqrt(pF); }
        public static float Abs(float pF) { return Math.Abs(pF); }
        public static int Abs(int pV) { return Math.Abs(pV); }
        public static float Min(float pA, float pB) { return pA < pB ? pA : pB; }
        public static int Min(int pA, int pB) { return pA < pB ? pA : pB; }
        public static float Min(params float[] pValues) { float tR = pValues[0]; foreach (float tV in pValues) tR = Math.Min(tR, tV); return tR; }
        public static float Max(float pA, float pB) { return pA > pB ? pA : pB; }
        public static int Max(int pA, int pB) { return pA > pB ? pA : pB; }
        public static float Max(params float[] pValues) { float tR = pValues[0]; foreach (float tV in pValues) tR = Math.Max(tR, tV); return tR; }
        public static float Pow(float pF, float pP) { return (float)Math.Pow(pF, pP); }
        public static float Exp(float pP) { return (float)Math.Exp(pP); }
        public static float Log(float pF) { return (float)Math.Log(pF); }
        public static float Log(float pF, float pP) { return (float)Math.Log(pF, pP); }
        public static float Log10(float pF) { return (float)Math.Log10(pF); }
        public static float Ceil(float pF) { return (float)Math.Ceiling(pF); }
        public static float Floor(float pF) { return (float)Math.Floor(pF); }
        public static float Round(float pF) { return (float)Math.Round(pF); }
        public static int CeilToInt(float pF) { return (int)Math.Ceiling(pF); }
        public static int FloorToInt(float pF) { return (int)Math.Floor(pF); }
        public static int RoundToInt(float pF) { return (int)Math.Round(pF); }
        public static float Sign(float pF) { return pF >= 0f ? 1f : -1f; }
        public static float Clamp(float pV, float pMin, float pMax) { return pV < pMin ? pMin : pV > pMax ? pMax : pV; }
        public static int Clamp(int pV, int pMin, int pMax) { return pV < pMin ? pMin : pV > pMax ? pMax : pV; }
        public static float Clamp01(float pV) { return pV < 0f ? 0f : pV > 1f ? 1f : pV; }
        public static float Lerp(float pA, float pB, float pT) { return pA + (pB - pA) * Clamp01(pT); }
        public static float LerpUnclamped(float pA, float pB, float pT) { return pA + (pB - pA) * pT; }
        public static float InverseLerp(float pA, float pB, float pV) { return pA != pB ? Clamp01((pV - pA) / (pB - pA)) : 0f; }
        public static float LerpAngle(float pA, float pB, float pT) { return pA + DeltaAngle(pA, pB) * Clamp01(pT); }
        public static float MoveTowards(float pCurrent, float pTarget, float pMaxDelta)
        {
            return Math.Abs(pTarget - pCurrent) <= pMaxDelta ? pTarget : pCurrent + Sign(pTarget - pCurrent) * pMaxDelta;
        }
        public static float SmoothStep(float pFrom, float pTo, float pT)
        {
            pT = Clamp01(pT);
            pT = -2f * pT * pT * pT + 3f * pT * pT;
            return pTo * pT + pFrom * (1f - pT);
        }
        public static float Repeat(float pT, float pLength) { return Clamp(pT - Floor(pT / pLength) * pLength, 0f, pLength); }
        public static float PingPong(float pT, float pLength) { pT = Repeat(pT, pLength * 2f); return pLength - Math.Abs(pT - pLength); }
        public static float DeltaAngle(float pCurrent, float pTarget)
        {
            float tD = Repeat(pTarget - pCurrent, 360f);
            return tD > 180f ? tD - 360f : tD;
        }
        public static bool Approximately(float pA, float pB)
        {
            return Math.Abs(pB - pA) < Math.Max(1E-06f * Math.Max(Math.Abs(pA), Math.Abs(pB)), Epsilon * 8f);
        }
        public static bool IsPowerOfTwo(int pV) { return pV > 0 && (pV & (pV - 1)) == 0; }
        public static int NextPowerOfTwo(int pV) { int tR = 1; while (tR < pV) tR <<= 1; return tR; }
    }

    public static class Random
    {
        private static System.Random sRandom = new System.Random();
        private static int sSeed;

        public static void InitState(int pSeed) { sSeed = pSeed; sRandom = new System.Random(pSeed); }
        public static int seed { get { return sSeed; } set { InitState(value); } }

        /// Max exclusive (returns min when max <= min).
        public static int Range(int pMin, int pMax) { return pMax <= pMin ? pMin : sRandom.Next(pMin, pMax); }
        /// Both ends inclusive.
        public static float Range(float pMin, float pMax) { return pMin + (pMax - pMin) * value; }
        public static float value { get { return (float)(sRandom.Next(0, 16777217) / 16777216.0); } }
        public static Vector2 insideUnitCircle
        {
            get { double tA = sRandom.NextDouble() * Math.PI * 2, tR = Math.Sqrt(sRandom.NextDouble()); return new Vector2((float)(Math.Cos(tA) * tR), (float)(Math.Sin(tA) * tR)); }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 tV;
                do { tV = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (tV.sqrMagnitude > 1f || tV.sqrMagnitude < 1e-6f);
                return tV.normalized;
            }
        }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(sRandom.NextDouble(), 1.0 / 3.0); } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }
}
