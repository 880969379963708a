/// <summary>
/// The fifteen styles, in the order of SettingVar.martialList.
/// </summary>
public enum MartialEnum
{
	TAEKWONDO,
	KARATE,
	BOXING,
	JUDO,
	KUNGFU,
	MUAYTHAI,
	CAPOEIRA,
	WRESTLING,
	JIUJITSU,
	SUMO,
	FENCING,
	KENDO,
	HAPKIDO,
	AIKIDO,
	SAMBO,
}
