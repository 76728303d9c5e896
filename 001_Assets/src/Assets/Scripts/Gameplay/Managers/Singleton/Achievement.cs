// The Steam achievements: the Steam API names are "AC_" / "ST_" + the name.
public enum Achievement
{
	ROCKET_MAN,
	DUMB_WAYS_TO_DIE,
	CMON_LET_ME_RIDE,
	BE_QUICK_OR_BE_DEAD,
	BULLS_ON_PARADE,
	FIXXXER
}
