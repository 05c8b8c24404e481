/*
 * Gives every entity a numeric reference, drawn from the shared RefGenerator counter when the
 * object is constructed and kept in its "ref" property container, so that a Reference can link
 * alerts and targets by number.
 */
namespace Obrotro.SmartChecks.CheckObjectModel
{
    public abstract class Entity : CISObject
    {
        private ReferencePropertyContainer mReferencePropertyContainer;

        private const string PROPERTY_NAME_REF = "ref";


        protected Entity() : base()

        {
            this.AddProperty(PROPERTY_NAME_REF, mReferencePropertyContainer = new ReferencePropertyContainer(), true, true);
            Ref = RefGenerator.GetNextRef();
        }


        internal int Ref 
        { 
            get
            {
                return mReferencePropertyContainer.Value;
            }
            private set
            {
                mReferencePropertyContainer.Value = value;
            }
        }
    }
}
