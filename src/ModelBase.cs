/*
 * Stores the runtime type name of each derived model when it is constructed.
 */
namespace BrewerUI
{
    public abstract class ModelBase
    {
        private string ModelName;

        public ModelBase()
        {
            ModelName = this.GetType().Name;
        }
    }
}
