/// <summary>
/// Account kinds: ANONYMOUS through ND91 take 0 to 5, then TYPE1 jumps to 11 and TYPE10 ends at 20.
/// </summary>
public enum AccountType
{
	ANONYMOUS,
	REGISTERED,
	SINA_WEIBO,
	QQ,
	QQ_WEIBO,
	ND91,
	TYPE1 = 11,
	TYPE2,
	TYPE3,
	TYPE4,
	TYPE5,
	TYPE6,
	TYPE7,
	TYPE8,
	TYPE9,
	TYPE10
}
