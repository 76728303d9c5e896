/*
 * A dozer dashboard subclass that adds no behaviour to DozerOrbit.
 */
namespace GoldDigger {
	public class DozerDrillOrbit : DozerOrbit {

	}

}
