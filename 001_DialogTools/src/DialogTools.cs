/*
 * Shared callback shape: source, event identifier and data in, result object out.
 */
namespace DialogTools {
	public delegate object GenericEventHandler(object source, object eventId, object data);
}
