/*
 * Appends every element of one list to another in place and returns that same first list.
 */
using System.Collections.Generic;

using ParadoxNotion.Design;

namespace FlowCanvas.Nodes {

    [Category("Collections/Lists")]
    [ExposeAsDefinition]
    public class AddListToList<T> : CallableFunctionNode<IList<T>, List<T>, List<T>> {
        public override IList<T> Invoke(List<T> list, List<T> items) {
            // A null items list throws, and the items keep their order after the existing
            // elements.
            list.AddRange(items);
            return list;
        }
    }
}
