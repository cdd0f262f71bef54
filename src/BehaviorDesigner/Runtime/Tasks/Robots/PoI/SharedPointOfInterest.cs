/*
 * Wraps one point of interest, or a list, as Behavior Designer shared variables for tasks to
 * share.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.Robots.PoI {
    public class SharedPointOfInterest : SharedVariable<PointOfInterest> {
        /// <summary>
        /// Lets a plain value be assigned where a shared variable is expected.
        /// </summary>
        public static implicit operator SharedPointOfInterest(PointOfInterest value) { return new SharedPointOfInterest { mValue = value }; }
    }

    public class SharedPointOfInterestList : SharedVariable<List<PointOfInterest>> {
        public static implicit operator SharedPointOfInterestList(List<PointOfInterest> value) { return new SharedPointOfInterestList { mValue = value }; }
    }
}
