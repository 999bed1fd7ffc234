/*
 * Form visual states; the default value 0 is Closed, followed by Closing, Opened and Opening.
 */
namespace Assets.ViewModel.Base.Common.Navigation {
    public enum FormVisualCondition {
        Closed,
        Closing,
        Opened,
        Opening
    }
}
