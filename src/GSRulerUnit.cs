/*
 * Holds a ruler measurement unit: its name, abbreviation, conversion factor, and the step-up and
 * step-down cycles. unitWithName creates an instance and fills it through initWithUnitName. The
 * accessors return the stored values unchanged.
 */
namespace NextStep
{
    /// <summary>
    ///     <para>Full Bridge Class</para>
    /// </summary>
    public class GSRulerUnit : NSObject
    {
        protected NSString _unitName;
        protected NSString _abbreviation;
        protected float _conversionFactor;
        protected NSArray _stepUpCycle;
        protected NSArray _stepDownCycle;
        public static GSRulerUnit unitWithName(NSString uName, NSString abbrev, float factor, NSArray upCycle, NSArray downCycle)
        {
            return new GSRulerUnit().initWithUnitName(uName, abbrev, factor, upCycle, downCycle);
        }

        /// <summary>
        /// Stores the arguments as given, without checking them; the arrays are kept by reference.
        /// </summary>
        public virtual GSRulerUnit initWithUnitName(NSString uName, NSString abbrev, float factor, NSArray upCycle, NSArray downCycle)
        {
            this.init();
            this._unitName = uName;
            this._abbreviation = abbrev;
            this._conversionFactor = factor;
            this._stepUpCycle = upCycle;
            this._stepDownCycle = downCycle;
            return this;
        }
        public virtual NSString unitName()
        {
            return this._unitName;
        }
        public virtual NSString abbreviation()
        {
            return this._abbreviation;
        }
        /// <summary>
        /// Returns the factor exactly as it was passed in; this class does not use it in any
        /// calculation.
        /// </summary>
        public virtual float conversionFactor()
        {
            return this._conversionFactor;
        }
        public virtual NSArray stepUpCycle()
        {
            return this._stepUpCycle;
        }
        public virtual NSArray stepDownCycle()
        {
            return this._stepDownCycle;
        }
    }
}
