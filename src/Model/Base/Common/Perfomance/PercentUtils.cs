/*
 * Extension methods that give a number as a percentage of a total. The long overloads widen to
 * double and end in the double version.
 */
namespace Assets.Model.Base.Common.Perfomance
{
    public static class PercentUtils
    {
        public static double PercentOf(this long number, long totalNumber)
        {
            return PercentOf(number, (double)totalNumber);
        }

        public static double PercentOf(this long number, double totalNumber)
        {
            return PercentOf((double)number, totalNumber);
        }

        public static double PercentOf(this double number, double totalNumber)
        {
            // A zero total returns 100 instead of dividing. Otherwise, 25 of 200 gives 12.5.
            return totalNumber == 0d ? 100d : (number*100)/totalNumber;
        }    
    }
}
