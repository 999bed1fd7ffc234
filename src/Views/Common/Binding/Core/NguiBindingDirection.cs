namespace Assets.Views.Common.Binding.Core
{
    /// <summary>Binding direction</summary>
    public enum NguiBindingDirection
    {
        /// <summary>Two way binding</summary>
        Automatic, 
        /// <summary>Binding from model to view</summary>
        ModelToViewOnly, 
        /// <summary>Binding from view to model</summary>
        ViewToModelOnly
    }
}
