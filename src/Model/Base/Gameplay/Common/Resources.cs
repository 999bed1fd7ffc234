/*
 * Holds one mutable amount per resource kind as seven doubles, stored under short JSON keys set by
 * JsonAttribute. Static factories build bundles with one or more kinds, and FromType and Get map a
 * ResourceTypeId to a field. Instance methods such as Add, Substract, Scale, Accelerate, Round and
 * Threshold change this object in place, while their static overloads clone first and leave the
 * argument untouched. Comparisons check each field separately, and display methods shorten numbers
 * with k/m/b suffixes in invariant culture and take labels from Localizer.
 */
using System;
using System.Globalization;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Json;
using UnityEngine;


namespace Assets.Model.Base.Gameplay.Common {
    /// <summary>
    /// Every field is public and mutable, so any holder of a reference sees in-place changes; use
    /// Clone or the static overloads when the original must stay as it is.
    /// </summary>
    public class Resources {
        [JsonAttribute("g")]public double GoldMoney;
        [JsonAttribute("m")]public double Money;
        [JsonAttribute("u")]public double Uranium;
        [JsonAttribute("t")]public double Titanite;
        [JsonAttribute("c")]public double Biochips;
        [JsonAttribute("b")]public double BlackCrystals;
        [JsonAttribute(".s")]public double Silver;

        public Resources() {
        }

        /// <summary>
        /// Parameters after money default to zero, so the single-kind factories below pass only the
        /// leading values they need.
        /// </summary>
        public Resources(double goldMoney, double money, double uranium = 0, double titanite = 0, double biochips = 0, double blackCrystals = 0, double silver = 0) {
            GoldMoney = goldMoney;
            Money = money;
            Uranium = uranium;
            Titanite = titanite;
            Biochips = biochips;
            BlackCrystals = blackCrystals;
            Silver = silver;
        }

        public static Resources FromGoldMoney(double goldMoney) {
            // Only five arguments are passed; BlackCrystals and Silver take their zero defaults.
            return new Resources(goldMoney, 0, 0, 0, 0);
        }

        public static Resources FromMoney(double money) {
            return new Resources(0, money, 0, 0, 0);
        }

        public static Resources FromUranium(double uranium) {
            return new Resources(0, 0, uranium, 0, 0);
        }

        public static Resources FromTitanite(double titanite) {
            return new Resources(0, 0, 0, titanite, 0);
        }

        public static Resources FromBiochips(double biochips) {
            return new Resources(0, 0, 0, 0, biochips);
        }


        public static Resources FromBlackCrystals(double blackCrystals) {
            return new Resources(0, 0, 0, 0, 0, blackCrystals);
        }

        public static Resources FromSilver(double silver) {
            return new Resources(0, 0, 0, 0, 0, 0, silver);
        }


        /// <summary>
        /// Dispatches to the single-kind factory; an id not listed here throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Resources FromType(ResourceTypeId typeId, double amount) {
            switch (typeId) {
                case ResourceTypeId.GoldMoney:
                    return FromGoldMoney(amount);
                case ResourceTypeId.Money:
                    return FromMoney(amount);
                case ResourceTypeId.Uranium:
                    return FromUranium(amount);
                case ResourceTypeId.Titanite:
                    return FromTitanite(amount);
                case ResourceTypeId.Biochips:
                    return FromBiochips(amount);
                case ResourceTypeId.BlackCrystals:
                    return FromBlackCrystals(amount);
                case ResourceTypeId.Silver:
                    return FromSilver(amount);
                default:
                    throw new ArgumentOutOfRangeException("typeId");
            }
        }

        /// <summary>
        /// Picks the first positive field in a fixed priority: gold, money, uranium, titanite,
        /// biochips, black crystals, silver. For example, Money 5 and Silver 3 gives Money. Throws
        /// when no field is positive, so an empty or all-negative bundle is not a valid input.
        /// </summary>
        public ResourceTypeId ToResourcesType() {
            if (GoldMoney > 0) {
                return ResourceTypeId.GoldMoney;
            }
            if (Money > 0) {
                return ResourceTypeId.Money;
            }
            if (Uranium > 0) {
                return ResourceTypeId.Uranium;
            }
            if (Titanite > 0) {
                return ResourceTypeId.Titanite;
            }
            if (Biochips > 0) {
                return ResourceTypeId.Biochips;
            }
            if (BlackCrystals > 0) {
                return ResourceTypeId.BlackCrystals;
            }
            if (Silver > 0) {
                return ResourceTypeId.Silver;
            }
            throw new ArgumentOutOfRangeException("typeId");
        }

        /// <summary>
        /// The argument order is titanite, uranium, money, which is not the constructor's order;
        /// the factories below keep that leading order and then add further kinds.
        /// </summary>
        public static Resources FromTUM(double titanite, double uranium, double money) {
            return new Resources(0, money, uranium, titanite, 0);
        }

        public static Resources FromTUMB(double titanite, double uranium, double money, double biochips) {
            return new Resources(0, money, uranium, titanite, biochips, 0);
        }

        public static Resources FromTUMBC(double titanite, double uranium, double money, double biochips, double blackCrystals) {
            return new Resources(0, money, uranium, titanite, biochips, blackCrystals, 0);
        }

        public static Resources FromTUMBCS(double titanite, double uranium, double money, double biochips, double blackCrystals, double silver) {
            return new Resources(0, money, uranium, titanite, biochips, blackCrystals, silver);
        }

        public static Resources FromTUMS(double titanite, double uranium, double money, double silver) {
            return new Resources(0, money, uranium, titanite, 0, 0, silver);
        }

        /// <summary>
        /// Builds a new bundle from only Money, Uranium, Titanite and Silver, with negative values
        /// turned into zero. GoldMoney, Biochips and BlackCrystals always come out as zero.
        /// Example: M -20, U 30, B 5 gives M 0, U 30, B 0.
        /// </summary>
        public Resources GetRealMissingResources() {
            double real_m = 0;
            double real_u = 0;
            double real_t = 0;
            double real_s = 0;
            if (Money > 0) {
                real_m = Money;
            }
            if (Uranium > 0) {
                real_u = Uranium;
            }
            if (Titanite > 0) {
                real_t = Titanite;
            }
            if (Silver > 0) {
                real_s = Silver;
            }
            return FromTUMBCS(real_t, real_u, real_m, 0, 0, real_s);
        }

        /// <summary>
        /// Copies all seven doubles, so later changes to either object do not affect the other.
        /// </summary>
        public Resources Clone() {
            return new Resources(GoldMoney, Money, Uranium, Titanite, Biochips, BlackCrystals, Silver);
        }

        public override string ToString() {
            return string.Format("[ G {0}, M {1}, U {2}, T {3}, B{4}, C {5}, S {6} ]", GoldMoney, Money, Uranium, Titanite, Biochips, BlackCrystals, Silver);
        }

        /// <summary>
        /// Same layout as ToString, but each value goes through ToShortValueStr.
        /// </summary>
        public string ToShortString() {
            return string.Format("[ G {0}, M {1}, U {2}, T {3}, B {4}, C {5}, S {6} ]",
                ToShortValueStr(GoldMoney),
                ToShortValueStr(Money), ToShortValueStr(Uranium), ToShortValueStr(Titanite),
                ToShortValueStr(Biochips), ToShortValueStr(BlackCrystals), ToShortValueStr(Silver)
            );
        }

        public string ToGoldMoneyString() {
            return ToShortValueStr(GoldMoney);
        }

        /// <summary>
        /// Uses the largest threshold the value reaches, then formats with one optional decimal
        /// place. Example: 1,240,000 becomes 1.24, which formats as "1.2m"; 950 stays "950".
        /// Rounding can carry past a boundary: 999,960 becomes 999.96k, which formats as "1000k".
        /// Negative values never reach a suffix branch, so -5000 formats as "-5000".
        /// </summary>
        public static string ToShortValueStr(double v) {
            if (v >= 1e9) {
                return (v / 1e9).ToString("#0.#b", NumberFormatInfo.InvariantInfo);
            }
            if (v >= 1e6) {
                return (v / 1e6).ToString("#0.#m", NumberFormatInfo.InvariantInfo);
            }
            if (v >= 1e3) {
                return (v / 1e3).ToString("#0.#k", NumberFormatInfo.InvariantInfo);
            }
            return v.ToString("0.#", NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// The format gets the localized label as {0} and the shortened value as {1}. One piece is
        /// added for each positive kind, in the order gold, uranium, titanite, money, silver.
        /// Biochips and BlackCrystals never appear. Returns null when IsNegative is true and an
        /// empty string when nothing is positive. Example: the format "{0}: {1} " with Money 1500
        /// gives the money label followed by ": 1.5k ".
        /// </summary>
        public string ToFormatStr(string format) {
            if (IsNegative()) {
                return null;
            }
            var vstr = string.Empty;
            if (GoldMoney > 0) {
                vstr += string.Format(format, Localizer.Instance.Localize("forms-common_crystalls"), ToShortValueStr(GoldMoney));
            }
            if (Uranium > 0) {
                vstr += string.Format(format, Localizer.Instance.Localize("forms-common_uranium"), ToShortValueStr(Uranium));
            }
            if (Titanite > 0) {
                vstr += string.Format(format, Localizer.Instance.Localize("forms-common_titanite"), ToShortValueStr(Titanite));
            }
            if (Money > 0) {
                vstr += string.Format(format, Localizer.Instance.Localize("forms-common_money"), ToShortValueStr(Money));
            }
            if (Silver > 0) {
                vstr += string.Format(format, Localizer.Instance.Localize("forms-common_silver"), ToShortValueStr(Silver));
            }
            return vstr;
        }

        /// <summary>
        /// Sums only Money, Uranium, Titanite and Silver, and negative values reduce the total.
        /// </summary>
        public double GetRegularTotal() {
            return Money + Uranium + Titanite + Silver;
        }

        /// <summary>
        /// Returns the first positive amount in its own order, which differs from ToResourcesType:
        /// money, uranium, titanite, gold, biochips, black crystals, silver. Returns 0 when no
        /// field is positive.
        /// </summary>
        public double GetAny() {
            if (Money > 0) {
                return Money;
            }
            if (Uranium > 0) {
                return Uranium;
            }
            if (Titanite > 0) {
                return Titanite;
            }
            if (GoldMoney > 0) {
                return GoldMoney;
            }
            if (Biochips > 0) {
                return Biochips;
            }
            if (BlackCrystals > 0) {
                return BlackCrystals;
            }
            if (Silver > 0) {
                return Silver;
            }
            return 0;
        }

        /// <summary>
        /// An id not listed here throws ArgumentOutOfRangeException.
        /// </summary>
        public double Get(ResourceTypeId typeId) {
            switch (typeId) {
                case ResourceTypeId.GoldMoney:
                    return GoldMoney;
                case ResourceTypeId.Money:
                    return Money;
                case ResourceTypeId.Uranium:
                    return Uranium;
                case ResourceTypeId.Titanite:
                    return Titanite;
                case ResourceTypeId.Biochips:
                    return Biochips;
                case ResourceTypeId.BlackCrystals:
                    return BlackCrystals;
                case ResourceTypeId.Silver:
                    return Silver;
                default:
                    throw new ArgumentOutOfRangeException("typeId");
            }
        }

        /// <summary>
        /// Uses exact double.Equals on every field, so NaN equals NaN but 0.1+0.2 does not equal
        /// 0.3. The other bundle must not be null, because its fields are read directly.
        /// </summary>
        protected bool Equals(Resources other) {
            return GoldMoney.Equals(other.GoldMoney) && Money.Equals(other.Money) && Uranium.Equals(other.Uranium) && Titanite.Equals(other.Titanite) &&
                   Biochips.Equals(other.Biochips) && BlackCrystals.Equals(other.BlackCrystals) && Silver.Equals(other.Silver);
        }

        /// <summary>
        /// Goes through the protected Equals(Resources), so a null argument fails instead of
        /// returning true.
        /// </summary>
        public bool NotEquals(Resources other) {
            return !Equals(other);
        }

        /// <summary>
        /// A field-by-field check with no total order: for {M 10, U 0} and {M 5, U 1}, both
        /// GreaterOrEquals and LessOrEquals return false.
        /// </summary>
        public bool GreaterOrEquals(Resources r) {
            return GoldMoney >= r.GoldMoney && Money >= r.Money && Uranium >= r.Uranium && Titanite >= r.Titanite && Biochips >= r.Biochips && BlackCrystals >= r.BlackCrystals && Silver >= r.Silver;
        }

        public bool LessOrEquals(Resources r) {
            return GoldMoney <= r.GoldMoney && Money <= r.Money && Uranium <= r.Uranium && Titanite <= r.Titanite && Biochips <= r.Biochips && BlackCrystals <= r.BlackCrystals && Silver <= r.Silver;
        }

        /// <summary>
        /// A required field whose magnitude is below 0.0001 is treated as no requirement. Example:
        /// Money 5 with r.Money 0.00005 passes, while r.Money 6 fails. Negative requirements pass
        /// whenever this amount is at least that value. A null requirement returns false.
        /// </summary>
        public bool CanSubstract(Resources r) {
            if (r == null) {
                return false;
            }
            return (Math.Abs(r.GoldMoney) < 0.0001 || GoldMoney >= r.GoldMoney) &&
                   (Math.Abs(r.Uranium) < 0.0001 || Uranium >= r.Uranium) &&
                   (Math.Abs(r.Titanite) < 0.0001 || Titanite >= r.Titanite) &&
                   (Math.Abs(r.Money) < 0.0001 || Money >= r.Money) &&
                   (Math.Abs(r.Biochips) < 0.0001 || Biochips >= r.Biochips) &&
                   (Math.Abs(r.BlackCrystals) < 0.0001 || BlackCrystals >= r.BlackCrystals) &&
                   (Math.Abs(r.Silver) < 0.0001 || Silver >= r.Silver);
        }

        /// <summary>
        /// Applies each bundle in array order to this object and returns this for chaining. A call
        /// with one argument binds to the non-params overload below.
        /// </summary>
        public Resources Add(params Resources[] rc) {
            return Change(1, rc);
        }

        public Resources Substract(params Resources[] rc) {
            return Change(-1, rc);
        }

        /// <summary>
        /// A null element in rc makes the inner Change fail when it reads the element's fields.
        /// </summary>
        private Resources Change(int sign, params Resources[] rc) {
            foreach (var r in rc) {
                Change(r, sign);
            }
            return this;
        }

        public Resources Add(Resources r) {
            return Change(r, 1);
        }

        public Resources Substract(Resources r) {
            return Change(r, -1);
        }

        /// <summary>
        /// Clones r first, so neither r nor sr changes. The result may contain negative fields,
        /// because nothing clamps them.
        /// </summary>
        public static Resources Substract(Resources r, Resources sr) {
            r = r.Clone();
            r.Substract(sr);
            return r;
        }

        /// <summary>
        /// Multiplying by sign (+1 or -1) lets one routine serve both Add and Substract for all
        /// seven fields.
        /// </summary>
        private Resources Change(Resources r, int sign) {
            GoldMoney += sign * r.GoldMoney;
            Money += sign * r.Money;
            Uranium += sign * r.Uranium;
            Titanite += sign * r.Titanite;
            Biochips += sign * r.Biochips;
            BlackCrystals += sign * r.BlackCrystals;
            Silver += sign * r.Silver;
            return this;
        }

        /// <summary>
        /// Multiplies only positive fields by the matching field of k, so zero and negative amounts
        /// stay as they are. Example: Money 100 with k.Money 0.5 gives 50, and Uranium 0 stays 0
        /// even when k.Uranium is 2. A positive amount becomes 0 if k has 0 in that field.
        /// </summary>
        public void Accelerate(Resources k) {
            if (GoldMoney > 0) {
                GoldMoney *= k.GoldMoney;
            }
            if (Money > 0) {
                Money *= k.Money;
            }
            if (Uranium > 0) {
                Uranium *= k.Uranium;
            }
            if (Titanite > 0) {
                Titanite *= k.Titanite;
            }
            if (Biochips > 0) {
                Biochips *= k.Biochips;
            }
            if (BlackCrystals > 0) {
                BlackCrystals *= k.BlackCrystals;
            }
            if (Silver > 0) {
                Silver *= k.Silver;
            }
        }

        /// <summary>
        /// Clones r before applying Accelerate, so the caller's bundle keeps its values.
        /// </summary>
        public static Resources Accelerate(Resources r, Resources k) {
            r = r.Clone();
            r.Accelerate(k);
            return r;
        }

        /// <summary>
        /// Scales all seven fields, including GoldMoney, by the same factor.
        /// </summary>
        public void Scale(double k) {
            GoldMoney *= k;
            Money *= k;
            Uranium *= k;
            Titanite *= k;
            Biochips *= k;
            BlackCrystals *= k;
            Silver *= k;
        }

        public static Resources Scale(Resources r, double k) {
            r = r.Clone();
            r.Scale(k);
            return r;
        }

        /// <summary>
        /// Math.Round without a MidpointRounding argument rounds halves to even: 2.5 gives 2 and
        /// 3.5 gives 4.
        /// </summary>
        public void Round() {
            Money = Math.Round(Money);
            Uranium = Math.Round(Uranium);
            Titanite = Math.Round(Titanite);
            Biochips = Math.Round(Biochips);
            BlackCrystals = Math.Round(BlackCrystals);
            Silver = Math.Round(Silver);
        }

        public void Ceiling() {
            Money = Math.Ceiling(Money);
            Uranium = Math.Ceiling(Uranium);
            Titanite = Math.Ceiling(Titanite);
            Biochips = Math.Ceiling(Biochips);
            BlackCrystals = Math.Ceiling(BlackCrystals);
            Silver = Math.Ceiling(Silver);
        }

        /// <summary>
        /// Gives a bound that no real amount exceeds, which suits ThresholdMax. Capacity on this
        /// bundle overflows to positive infinity, and IsHuge returns true for it.
        /// </summary>
        public static Resources GetMaxValue() {
            return new Resources(double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue);
        }

        public static Resources Round(Resources r) {
            r = r.Clone();
            r.Round();
            return r;
        }

        /// <summary>
        /// Raises each field to at least the matching field of min and leaves larger values alone.
        /// </summary>
        public void ThresholdMin(Resources min) {
            GoldMoney = Math.Max(GoldMoney, min.GoldMoney);
            Money = Math.Max(Money, min.Money);
            Uranium = Math.Max(Uranium, min.Uranium);
            Titanite = Math.Max(Titanite, min.Titanite);
            Biochips = Math.Max(Biochips, min.Biochips);
            BlackCrystals = Math.Max(BlackCrystals, min.BlackCrystals);
            Silver = Math.Max(Silver, min.Silver);
        }

        public void ThresholdMax(Resources max) {
            GoldMoney = Math.Min(GoldMoney, max.GoldMoney);
            Money = Math.Min(Money, max.Money);
            Uranium = Math.Min(Uranium, max.Uranium);
            Titanite = Math.Min(Titanite, max.Titanite);
            Biochips = Math.Min(Biochips, max.Biochips);
            BlackCrystals = Math.Min(BlackCrystals, max.BlackCrystals);
            Silver = Math.Min(Silver, max.Silver);
        }

        /// <summary>
        /// Applies min first and max second, so max wins where they conflict. Example: value 7 with
        /// min 10 and max 5 becomes 10 and then 5.
        /// </summary>
        public void Threshold(Resources min, Resources max) {
            ThresholdMin(min);
            ThresholdMax(max);
        }

        /// <summary>
        /// A plain sum of all seven fields, so positive and negative values can cancel each other.
        /// </summary>
        public double Capacity() {
            return GoldMoney + Money + Uranium + Titanite + Biochips + BlackCrystals + Silver;
        }

        public bool IsInvalid() {
            return IsNaN() || IsHuge() || IsNegative();
        }

        public bool IsNaN() {
            return double.IsNaN(GoldMoney) || double.IsNaN(Money) || double.IsNaN(Titanite) || double.IsNaN(Uranium) || double.IsNaN(Biochips) || double.IsNaN(BlackCrystals) || double.IsNaN(Silver);
        }

        /// <summary>
        /// The limit is inclusive: 999,999,999 is not huge, but 1e9 is.
        /// </summary>
        public bool IsHuge() {
            return GoldMoney > 999999999.0 || Money > 999999999.0 || Titanite > 999999999.0 || Uranium > 999999999.0 || Biochips > 999999999.0 || BlackCrystals > 999999999.0 || Silver > 999999999.0;
        }

        /// <summary>
        /// Checks only uranium, titanite, biochips, black crystals and silver; GoldMoney and Money
        /// are not tested.
        /// </summary>
        public bool IsNegative() {
            return Uranium < 0 || Titanite < 0 || Biochips < 0 || BlackCrystals < 0 || Silver < 0;
        }

        /// <summary>
        /// Uses the summed Capacity, so {M 5, U -5} counts as empty. A NaN field makes the sum NaN,
        /// and NaN &lt;= 0 is false, so such a bundle is not empty.
        /// </summary>
        public bool IsEmpty() {
            return Capacity() <= 0;
        }

        /// <summary>
        /// Returns true as soon as some kind is positive in both bundles. Example: {M 5} with {M 1,
        /// U 2} gives true, and {M 5} with {U 2} gives false.
        /// </summary>
        public bool HasAnyOf(Resources resources) {
            var cnt = 0;
            if (Money > 0 && resources.Money > 0) {
                return true;
            }
            if (Uranium > 0 && resources.Uranium > 0) {
                return true;
            }
            if (Titanite > 0 && resources.Titanite > 0) {
                return true;
            }
            if (GoldMoney > 0 && resources.GoldMoney > 0) {
                return true;
            }
            if (Biochips > 0 && resources.Biochips > 0) {
                return true;
            }
            if (BlackCrystals > 0 && resources.BlackCrystals > 0) {
                return true;
            }
            if (Silver > 0 && resources.Silver > 0) {
                return true;
            }
            return cnt > 1;
        }

        /// <summary>
        /// Counts the positive fields and returns true for two or more, so negative and zero
        /// amounts do not count.
        /// </summary>
        public bool MoreThenOneResource() {
            var cnt = 0;
            if (Money > 0) {
                cnt++;
            }
            if (Uranium > 0) {
                cnt++;
            }
            if (Titanite > 0) {
                cnt++;
            }
            if (GoldMoney > 0) {
                cnt++;
            }
            if (Biochips > 0) {
                cnt++;
            }
            if (BlackCrystals > 0) {
                cnt++;
            }
            if (Silver > 0) {
                cnt++;
            }
            return cnt > 1;
        }

        /// <summary>
        /// The exact GetType comparison means an instance of a subclass never equals a plain
        /// Resources with the same values.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            if (obj.GetType() != this.GetType()) {
                return false;
            }
            return Equals((Resources) obj);
        }

        /// <summary>
        /// Hashes the same seven fields that Equals compares, so equal bundles hash the same. The
        /// unchecked block lets the multiply-and-xor steps wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hashCode = GoldMoney.GetHashCode();
                hashCode = (hashCode * 397) ^ Money.GetHashCode();
                hashCode = (hashCode * 397) ^ Uranium.GetHashCode();
                hashCode = (hashCode * 397) ^ Titanite.GetHashCode();
                hashCode = (hashCode * 397) ^ Biochips.GetHashCode();
                hashCode = (hashCode * 397) ^ BlackCrystals.GetHashCode();
                hashCode = (hashCode * 397) ^ Silver.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates to the static Scale, so res * k returns a new bundle and leaves res unchanged.
        /// </summary>
        public static Resources operator *(Resources res, double k) {
            return Scale(res, k);
        }
    }
}
