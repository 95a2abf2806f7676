/// <summary>
/// Body regions, with NULL as value 0 and the named parts following as 1 to 4.
/// </summary>
public enum PartOfBody
{
	NULL,
	HEAD,
	BODY,
	BUTT,
	TAIL
}
