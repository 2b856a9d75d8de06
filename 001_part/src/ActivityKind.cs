/*
 * Lists the kinds of activity the code chooses between.
 */
using System;

internal enum ActivityKind
{
	All,
	Activity,
	Attribute,
	Brainy,
	Special
}
