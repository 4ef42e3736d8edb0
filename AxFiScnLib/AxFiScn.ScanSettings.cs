/*
 * Exposes scanner settings of a hosted ActiveX control as properties of the AxFiScn Windows Forms
 * wrapper, each one a straight pass-through to the ocx reference. Every getter reads the matching
 * member of ocx and every setter assigns the value straight to it. ocx is therefore the only state
 * these accessors share, and they keep no copy or cache. Each accessor first tests ocx for null
 * and, if it is null, throws AxHost.InvalidActiveXStateException with the property name and
 * whether a get or a set was tried. Callers must use these properties only while ocx is assigned.
 */
namespace AxFiScnLib
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class AxFiScn : AxHost
    {
        /// <summary>
        /// Reads and writes go straight to ocx with no caching, so a get right after a set returns
        /// whatever ocx reports, not a stored copy of the value just passed in. DispId 0x7a is 122
        /// in decimal.
        /// </summary>
        [DispId(0x7a), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short ADTCThreshold
        {
            get
            {
                if (this.ocx == null)
                {
                    // The PropertyGet kind marks a failed read, against the PropertySet kind in
                    // the setter below. Both carry the property name as a string literal, so
                    // renaming the property does not update these messages; each string must be
                    // changed by hand.
                    throw new AxHost.InvalidActiveXStateException("ADTCThreshold", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ADTCThreshold;
            }
            set
            {
                if (this.ocx == null)
                {
                    // Thrown before the assignment, so ocx is never written while it is null, and
                    // the incoming value goes nowhere.
                    throw new AxHost.InvalidActiveXStateException("ADTCThreshold", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ADTCThreshold = value;
            }
        }

        /// <summary>
        /// Changing this bool touches no other property in this wrapper. Any dependency between
        /// settings is handled by ocx, if at all, and not by these accessors.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x6f)]
        public virtual bool AutoBright
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AutoBright", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AutoBright;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AutoBright", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AutoBright = value;
            }
        }

        /// <summary>
        /// Hidden serialization means a value picked in the designer's property grid is not written
        /// into generated initialization code. Set it in code at run time, once ocx is non-null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x8f)]
        public virtual bool AutomaticSenseMedium
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AutomaticSenseMedium", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.AutomaticSenseMedium;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("AutomaticSenseMedium", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.AutomaticSenseMedium = value;
            }
        }

        /// <summary>
        /// Declared virtual, like the other properties here, so a subclass can override it. An
        /// override that does not call the base accessor also skips the null check on ocx.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x83)]
        public virtual bool BarcodeDetection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeDetection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeDetection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeDetection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeDetection = value;
            }
        }

        /// <summary>
        /// The value is a short, a signed 16-bit number from -32768 to 32767. An int variable must
        /// be cast first, and an unchecked cast of 40000 wraps to -25536 before it ever reaches
        /// ocx.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x84)]
        public virtual short BarcodeDirection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeDirection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeDirection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeDirection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeDirection = value;
            }
        }

        /// <summary>
        /// DispId 0x92 is 146, the highest dispatch id among these properties. Ids are not in
        /// declaration order, so sorting by DispId gives a different order than reading top to
        /// bottom.
        /// </summary>
        [DispId(0x92), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short BarcodeMaxSearchPriorities
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeMaxSearchPriorities", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeMaxSearchPriorities;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeMaxSearchPriorities", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeMaxSearchPriorities = value;
            }
        }

        /// <summary>
        /// Float values pass through with no conversion or range check here. A float holds about
        /// seven significant digits, so an assignment of 1.23456789 reaches ocx as about 1.2345679.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x85)]
        public virtual float BarcodeRegionLeft
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionLeft", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeRegionLeft;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionLeft", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeRegionLeft = value;
            }
        }

        /// <summary>
        /// Left, Length, Top and Width are separate properties, each forwarded on its own. Setting
        /// a whole region takes four separate calls into ocx, and nothing here applies them as one
        /// step or checks them against each other.
        /// </summary>
        [DispId(0x86), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual float BarcodeRegionLength
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionLength", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeRegionLength;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionLength", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeRegionLength = value;
            }
        }

        /// <summary>
        /// If ocx turns null between those region assignments, the later ones throw while the
        /// earlier ones have already gone to ocx, leaving the region only partly updated.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x87)]
        public virtual float BarcodeRegionTop
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionTop", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeRegionTop;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionTop", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeRegionTop = value;
            }
        }

        /// <summary>
        /// A NaN or infinite float is not rejected by this accessor; it is handed to ocx like any
        /// other value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x88)]
        public virtual float BarcodeRegionWidth
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionWidth", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeRegionWidth;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeRegionWidth", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeRegionWidth = value;
            }
        }

        /// <summary>
        /// Typed int rather than short like BarcodeDirection, so the full 32-bit range passes
        /// through, and no check of the value happens in this accessor.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x89)]
        public virtual int BarcodeType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BarcodeType;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BarcodeType", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BarcodeType = value;
            }
        }

        /// <summary>
        /// DispId 0x70 is 112. The attribute links the property to the control's dispatch member by
        /// that id, not by the C# name.
        /// </summary>
        [DispId(0x70), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short BackgroundSmoothing
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BackgroundSmoothing", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BackgroundSmoothing;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BackgroundSmoothing", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BackgroundSmoothing = value;
            }
        }

        /// <summary>
        /// DispId 0x8e (142) sits among the barcode and patch-code ids, far from
        /// BackgroundSmoothing's 0x70, so an id cannot be worked out from neighbouring
        /// declarations.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x8e)]
        public virtual short BackgroundThreshold
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BackgroundThreshold", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BackgroundThreshold;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BackgroundThreshold", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BackgroundThreshold = value;
            }
        }

        /// <summary>
        /// A short, not a bool, so it can take more than two values. The wrapper passes any value,
        /// including 0 and negatives, to ocx unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x71)]
        public virtual short BlankPageSkip
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BlankPageSkip", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.BlankPageSkip;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("BlankPageSkip", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.BlankPageSkip = value;
            }
        }

        /// <summary>
        /// The getter returns ocx's value as it is. A read before any set therefore yields whatever
        /// value ocx already holds, not one chosen by this class.
        /// </summary>
        [DispId(0x72), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short CharacterThickness
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CharacterThickness", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.CharacterThickness;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("CharacterThickness", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.CharacterThickness = value;
            }
        }

        /// <summary>
        /// Similar in name to SDTCSensitivity further down, but the two are separate dispatch
        /// members (0x73 and 0x7b), and writing one does not touch the other in this wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x73)]
        public virtual short DTCSensitivity
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DTCSensitivity", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.DTCSensitivity;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("DTCSensitivity", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.DTCSensitivity = value;
            }
        }

        /// <summary>
        /// A short setting next to the four float side properties below. Each is forwarded on its
        /// own, so setting a side value does nothing here to this property, and the reverse holds
        /// too.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x7d)]
        public virtual short EdgeFiller
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFiller", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeFiller;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFiller", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeFiller = value;
            }
        }

        /// <summary>
        /// The four side ids run 0x7e Bottom, 0x7f Left, 0x80 Right and 0x81 Top, which matches the
        /// alphabetical order of the side names.
        /// </summary>
        [DispId(0x7e), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual float EdgeFillerBottom
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerBottom", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeFillerBottom;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerBottom", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeFillerBottom = value;
            }
        }

        /// <summary>
        /// Each read is a separate null check plus a call into ocx. Reading all four sides costs
        /// four such calls, so copy the values to locals when a loop needs them many times.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x7f)]
        public virtual float EdgeFillerLeft
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerLeft", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeFillerLeft;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerLeft", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeFillerLeft = value;
            }
        }

        /// <summary>
        /// Only a null ocx raises InvalidActiveXStateException here. Any exception thrown by ocx
        /// itself is not caught in this accessor and reaches the caller as thrown, so the two kinds
        /// of failure can be told apart.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x80)]
        public virtual float EdgeFillerRight
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerRight", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeFillerRight;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerRight", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeFillerRight = value;
            }
        }

        /// <summary>
        /// The message names EdgeFillerTop together with the get or set kind, so a logged failure
        /// shows exactly which side, and which direction of access, hit a null ocx.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x81)]
        public virtual float EdgeFillerTop
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerTop", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeFillerTop;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeFillerTop", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeFillerTop = value;
            }
        }

        /// <summary>
        /// DispId(130) is written in decimal while its neighbours use hex. 130 equals 0x82, so it
        /// falls between EdgeFillerTop at 0x81 and BarcodeDetection at 0x83.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(130)]
        public virtual bool EdgeRepair
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeRepair", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EdgeRepair;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EdgeRepair", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EdgeRepair = value;
            }
        }

        /// <summary>
        /// DispId 0x67 is 103, the lowest id among these properties. The short value is forwarded
        /// as it is, with no lookup or translation in the wrapper.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x67)]
        public virtual short EndorserFont
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EndorserFont", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EndorserFont;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EndorserFont", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EndorserFont = value;
            }
        }

        /// <summary>
        /// Typed int, where EndorserFont is a short. A value wider than 16 bits reaches ocx intact
        /// here, while the short properties would need a cast first.
        /// </summary>
        [DispId(0x6b), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int EndorserSide
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EndorserSide", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EndorserSide;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("EndorserSide", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EndorserSide = value;
            }
        }

        /// <summary>
        /// Both accessors test ocx before touching it, and the test runs again on every call rather
        /// than once, so no path here reaches ocx without the check.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x74)]
        public virtual short FadingCompensation
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FadingCompensation", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FadingCompensation;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("FadingCompensation", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FadingCompensation = value;
            }
        }

        /// <summary>
        /// A writable bool whose getter returns ocx's current value. Assigning it here raises no
        /// event and changes no other state in this wrapper.
        /// </summary>
        [DispId(0x68), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool MultiFeedNotice
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MultiFeedNotice", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MultiFeedNotice;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MultiFeedNotice", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MultiFeedNotice = value;
            }
        }

        /// <summary>
        /// The getter reads ocx again each time, so two reads can differ if ocx changes the value
        /// in between. Copy it to a local when one consistent value is needed.
        /// </summary>
        [DispId(0x69), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool MultiFeedResult
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MultiFeedResult", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MultiFeedResult;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("MultiFeedResult", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.MultiFeedResult = value;
            }
        }

        /// <summary>
        /// Writing the value it already holds still makes a call into ocx, because the setter does
        /// no compare-before-write.
        /// </summary>
        [DispId(0x75), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short NoiseRejection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("NoiseRejection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.NoiseRejection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("NoiseRejection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.NoiseRejection = value;
            }
        }

        /// <summary>
        /// An int, so values up to 2147483647 pass through. Incrementing past that in unchecked C#
        /// wraps to -2147483648 before the setter forwards it.
        /// </summary>
        [DispId(0x6a), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int PageNumber
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PageNumber", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PageNumber;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PageNumber", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PageNumber = value;
            }
        }

        /// <summary>
        /// The patch-code ids 0x8a, 0x8b and 140 (0x8c) follow directly after BarcodeType at 0x89.
        /// </summary>
        [DispId(0x8a), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool PatchCodeDetection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeDetection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PatchCodeDetection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeDetection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PatchCodeDetection = value;
            }
        }

        /// <summary>
        /// Same short type as BarcodeDirection but a separate dispatch member. Setting one leaves
        /// the other unchanged in this wrapper.
        /// </summary>
        [DispId(0x8b), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short PatchCodeDirection
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeDirection", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PatchCodeDirection;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeDirection", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PatchCodeDirection = value;
            }
        }

        /// <summary>
        /// DispId(140) is decimal for 0x8c, between PatchCodeDirection at 0x8b and JobControlMode
        /// at 0x8d.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(140)]
        public virtual int PatchCodeType
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PatchCodeType;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatchCodeType", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PatchCodeType = value;
            }
        }

        /// <summary>
        /// The setter is one assignment after the check. When the check throws, nothing has been
        /// written to ocx, so there is no half-applied state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x76)]
        public virtual short PatternRemoval
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatternRemoval", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PatternRemoval;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PatternRemoval", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PatternRemoval = value;
            }
        }

        /// <summary>
        /// The designer does not persist this value, so setting it once does not carry over to a
        /// new instance of the form. Apply it in code for each instance.
        /// </summary>
        [DispId(0x77), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short PunchHoleRemoval
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PunchHoleRemoval", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PunchHoleRemoval;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("PunchHoleRemoval", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PunchHoleRemoval = value;
            }
        }

        /// <summary>
        /// Reads and writes have the same guard, and the property has no path that returns a value
        /// without throwing when ocx is null. Availability must be checked before calling it.
        /// </summary>
        [DispId(0x78), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short Sharpness
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Sharpness", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Sharpness;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Sharpness", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Sharpness = value;
            }
        }

        /// <summary>
        /// DispId 0x7b is 123, right after ADTCThreshold's 0x7a, although the two are declared far
        /// apart here.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x7b)]
        public virtual short SDTCSensitivity
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SDTCSensitivity", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SDTCSensitivity;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("SDTCSensitivity", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SDTCSensitivity = value;
            }
        }

        /// <summary>
        /// The lowercase name is used as it stands in the property, in the ocx member it forwards
        /// to and in both exception strings, so all four must agree if it is renamed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x7c)]
        public virtual bool sRGB
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("sRGB", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.sRGB;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("sRGB", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.sRGB = value;
            }
        }

        /// <summary>
        /// DispId 0x91 is 145, one below BarcodeMaxSearchPriorities at 0x92 and above
        /// AutomaticSenseMedium at 0x8f, though the three are declared far apart.
        /// </summary>
        [DispId(0x91), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short ScanMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ScanMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ScanMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ScanMode", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ScanMode = value;
            }
        }

        /// <summary>
        /// The value is a short and reaches ocx unchanged. As in every accessor here, the exception
        /// carries the name JobControlMode and the get or set kind, so a handler can report which
        /// access found ocx null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(0x8d)]
        public virtual short JobControlMode
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("JobControlMode", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.JobControlMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("JobControlMode", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.JobControlMode = value;
            }
        }
    }
}
