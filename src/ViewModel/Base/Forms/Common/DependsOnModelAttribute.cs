using System;

namespace Assets.ViewModel.Base.Forms.Common
{
    /// <summary>
    /// Names the model parts (note managers and the like) whose data a form context shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class DependsOnModelAttribute : Attribute
    {
        public readonly Type[] Models;

        public DependsOnModelAttribute(params Type[] models)
        {
            Models = models;
        }
    }
}
