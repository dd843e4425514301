/*
 * Declares an empty type that has only a parameterless constructor and no state.
 */
namespace NextStep {
    public class NSDragOperation {
        public NSDragOperation() {
        }
    }
}
