// Stand-in for the Java.Lang / Java.Util / Java.Net bindings of Mono.Android: boxed Java values that carry their .NET value.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose() => Dispose(true);
        /// <summary>
        /// Does nothing in this stub, whereas in Mono.Android disposing an object releases its
        /// reference to the Java peer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(bool value) => new Boolean(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(double value) => new Double(value);
        public static implicit operator Object(DateTime value) => new Java.Util.Date(value);
        /// <summary>The .NET value a boxed Java value carries; the object itself otherwise.</summary>
        public virtual object ToNetObject() => this;
    }

    public class Value<T> : Object
    {
        public T Data { get; }
        protected Value(T data) { Data = data; }
        public override object ToNetObject() => Data;
        public override string ToString() => Convert.ToString(Data, System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Value<T> other && Equals(Data, other.Data);
        public override int GetHashCode() => Data?.GetHashCode() ?? 0;
    }

    public sealed class String : Value<string>
    {
        public String(string value) : base(value) { }
        public static implicit operator string(String value) => value?.Data;
    }

    public sealed class Boolean : Value<bool>
    {
        public static readonly Boolean True = new Boolean(true);
        public static readonly Boolean False = new Boolean(false);
        public Boolean(bool value) : base(value) { }
        public static Boolean ValueOf(bool value) => value ? True : False;
        public bool BooleanValue() => Data;
        public static explicit operator bool(Boolean value) => value.Data;
    }

    public sealed class Long : Value<long>
    {
        public Long(long value) : base(value) { }
        public long LongValue() => Data;
        public static explicit operator long(Long value) => value.Data;
    }

    public sealed class Double : Value<double>
    {
        public Double(double value) : base(value) { }
        public double DoubleValue() => Data;
        public static explicit operator double(Double value) => value.Data;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }
}

namespace Java.Util
{
    public sealed class Date : Java.Lang.Value<DateTime>
    {
        public Date(DateTime value) : base(value) { }
        public Date(long millisecondsSinceEpoch) : base(DateTimeOffset.FromUnixTimeMilliseconds(millisecondsSinceEpoch).UtcDateTime) { }
        public long Time => new DateTimeOffset(Data.ToUniversalTime()).ToUnixTimeMilliseconds();
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>
    /// Here this is a C# enum with three units; the binding's TimeUnit is a class holding the Java
    /// constants, which also include nanoseconds, microseconds, hours and days.
    /// </summary>
    public enum TimeUnit { Milliseconds, Seconds, Minutes }
}

namespace Java.Net
{
    public class UnknownHostException : Java.Lang.Exception
    {
        public UnknownHostException(string host) : base(host) { }
    }

    public sealed class InetAddress : Java.Lang.Object
    {
        /// <summary>The stand-in device is online; a test may take it offline.</summary>
        public static bool NetworkAvailable { get; set; } = true;
        private InetAddress(string hostName) { HostName = hostName; }
        public string HostName { get; }
        /// <summary>Answers as a connected device would, without touching the network.</summary>
        public static InetAddress GetByName(string host) =>
            NetworkAvailable ? new InetAddress(host) : throw new UnknownHostException(host);
        /// <summary>
        /// Gives the host name alone, whereas Java's InetAddress.toString gives the host name, a
        /// slash and the literal address.
        /// </summary>
        public override string ToString() => HostName;
    }
}
