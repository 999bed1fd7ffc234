/*
 * Value-type pair of strings; a default instance has both fields null.
 */
namespace Assets.ViewModel.Base.TDR.Popups {
    public struct CalculatorDataFields {
        public string FirstField;
        public string SecondField;
    }
}
