/*
 * Defines a protocol-buffer contract for stroke data using protobuf-net. A Vectors value holds a
 * list of Points, each Points holds a list of Point, and each Point carries x, y and an optional
 * pressure. The lists have only getters, so protobuf-net fills the existing list instances when
 * reading. Each class keeps an IExtension object, so fields it does not know about are kept
 * through a read and a later write.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// selialize data class
    /// </summary>
    [Serializable()]
    [ProtoContract(Name = @"Vectors")]
    public class Vectors : IExtensible
    {
        /// <summary>
        /// constructor initialize
        /// </summary>
        public Vectors() { }

        /// <summary>
        /// Created once and never replaced; callers add items through values.
        /// </summary>
        private readonly List<Points> _values = new List<Points>();

        /// <summary>
        /// member
        /// </summary>
        [ProtoMember(1, Name = @"values", DataFormat = DataFormat.Default)]
        public List<Points> values
        {
            get { return _values; }
        }

        private IExtension extensionObject;
        /// <summary>
        /// Extensible.GetExtensionObject creates the extension store on demand when createIfMissing
        /// is true.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }



    /// <summary>
    /// selialize data class
    /// </summary>
    [Serializable()]
    [ProtoContract(Name = @"Points")]
    public class Points : IExtensible
    {
        /// <summary>
        /// constructor initialize
        /// </summary>
        public Points() { }

        /// <summary>
        /// Like Vectors.values, this list is fixed per instance and filled in place.
        /// </summary>
        private readonly List<Point> _values = new List<Point>();

        /// <summary>
        /// member
        /// </summary>
        [ProtoMember(1, Name = @"values", DataFormat = DataFormat.Default)]
        public List<Point> values
        {
            get { return _values; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }

    /// <summary>
    /// selialize data class
    /// </summary>
    [Serializable()]
    [ProtoContract(Name = @"Point")]
    public class Point : IExtensible
    {
        /// <summary>
        /// x and y are required fields 1 and 2, so they are always written, even when 0.
        /// </summary>
        private double _x;
        private double _y;
        /// <summary>
        /// Field 3 is optional with a default of 0, so protobuf-net skips writing it when the
        /// pressure is 0, and a message without it leaves the pressure at 0.
        /// </summary>
        private float _pressure = default(float);

        /// <summary>
        /// member
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"x", DataFormat = DataFormat.TwosComplement)]
        public double x
        {
            get { return _x; }
            set { _x = value; }
        }

        /// <summary>
        /// member
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"y", DataFormat = DataFormat.TwosComplement)]
        public double y
        {
            get { return _y; }
            set { _y = value; }
        }

        /// <summary>
        /// member
        /// </summary>
        [ProtoMember(3, IsRequired = false, Name = @"pressure", DataFormat = DataFormat.FixedSize)]
        [DefaultValue(default(float))]
        public float pressure
        {
            get { return _pressure; }
            set { _pressure = value; }
        }
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    }
}
