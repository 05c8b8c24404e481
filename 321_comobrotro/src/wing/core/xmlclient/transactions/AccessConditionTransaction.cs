/*
 * Lets a transaction receive AccessConditions through a set-only property.
 */
using com.obrotro.xml.rt;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public interface AccessConditionTransaction
    {
        AccessConditions AccessConditions { set; }
    }
}
