using UnityEngine;

public enum moution_dir{
	m_x,
	m_y,
	m_z
}

public enum moution_type{
	rot,
	line
}
