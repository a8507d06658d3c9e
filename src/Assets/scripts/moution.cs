/*
 * Defines two enums, one of six values and one of four.
 */
using UnityEngine;

public enum moution_dir{
	X, Y, Z,
	m_x,
	m_y,
	m_z
}

public enum moution_type{
	sector, iks,
	rot,
	line
}
