/*
 * Voxel data for one avatar piece, sized from its avatarCard and named after the card's file name.
 * The constructor takes the type and dimensions from the card, and for the body type it also
 * creates separate voxel sets for the normal and shield arms. LoadDataByName builds such an
 * instance only to locate the file and then replaces it with the deserialized data. FixArmOffset
 * checks an arm placement against per-axis ranges and falls back to a default when it is out of
 * range.
 */
using UnityEngine;

public class avatarDataLocal : _localIO
{
	public long id;
	public ushort xsize;
	public ushort ysize;
	public ushort zsize;
	public ushort avatar_type;

	public static ushort arm_x_size = 4;
	public static ushort arm_y_size = 6;
	public static ushort arm_z_size = 5;

	public VoxelData data;
	public VoxelData normal_arm_data;
	public VoxelData shield_arm_data;
	public Vector3 left_arm_offseet;
	public Vector3 right_arm_offseet;

	public static Vector3 SWORD_ARM_OFFSET = new Vector3(-5, -3,  0);
	public static Vector3 SHIELD_ARM_OFFSET = new Vector3(5, -3,  0);

	/// <summary>
	/// Each Point holds a minimum (x) and maximum (y) for one axis of the sword-hand offset; the
	/// shield hand uses the mirrored x range.
	/// </summary>
	public static Point OFFSET_X_LIMIT = new Point(-7, -5);
	public static Point OFFSET_Y_LIMIT = new Point(-5, -2);
	public static Point OFFSET_Z_LIMIT = new Point(-2, 4);


	public bool	saveData() {
		return this.save(true);
	}

	public avatarDataLocal(avatarCard dc) {
		filename = "avatar";
		xsize = (ushort)dc.SizeX;
		ysize = (ushort)dc.SizeY;
		zsize = (ushort)dc.SizeZ;
		avatar_type = (ushort)dc.avatarType;
		// Only the body type gets the Cube_Two base and the two arm sets; swords and shields leave
		// both arm fields null.
		if (avatar_type == AvatarType.BODY)
		{
			this.data = new VoxelData(VBaseType.Cube_Two);
			this.normal_arm_data = new VoxelData(VBaseType.Cube_One);
			this.shield_arm_data = new VoxelData(VBaseType.Cube_One);
		}
		else
		{
			this.data = new VoxelData(VBaseType.Cube_One);
		}
		dateMake = dc.dateMake;
		prefix = dc.prefix;

		FixOldNameException(dc);
	}

	public static avatarDataLocal LoadDataByName(string filename){
		avatarDataLocal dl;
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();

		avatarCard dc = makeAvatarListPanel.loadLocalFile(filename);
		dc.SelfCheck(filename);
		dl = new avatarDataLocal(dc);
		// The instance built above only supplies the file location for load(). The returned object
		// is a new one unpacked from those bytes.
		dl = packer.Unpack<avatarDataLocal>( dl.load() );

		return dl;

	}

	/// <summary>
	/// If any axis is out of range, the whole default offset is returned rather than clamping each
	/// axis. The sword hand needs x in -7..-5 and the shield hand x in 5..7. For example, sword
	/// (-6,-3,0) is kept, while sword (-8,-3,0) becomes (-5,-3,0).
	/// </summary>
	public static Vector3 FixArmOffset(Vector3 offset, bool isSwordHand)
	{
		int xMin = isSwordHand ? OFFSET_X_LIMIT.x : -OFFSET_X_LIMIT.y;
		int xMax = isSwordHand ? OFFSET_X_LIMIT.y : -OFFSET_X_LIMIT.x;

		if (offset.x < xMin ||
		    offset.x > xMax ||
			offset.y < OFFSET_Y_LIMIT.x ||
			offset.y > OFFSET_Y_LIMIT.y ||
			offset.z < OFFSET_Z_LIMIT.x ||
			offset.z > OFFSET_Z_LIMIT.y)
		{
			return isSwordHand ? SWORD_ARM_OFFSET : SHIELD_ARM_OFFSET;
		}
		else
		{
			return offset;
		}
	}

	/// <summary>
	/// When the inherited name differs from the card's file name (productID for active cards), the
	/// card's file name is passed to SetOverrideName.
	/// </summary>
	private void FixOldNameException(avatarCard card)
	{
		if (card.GetFileName() != this.getName()) {
			this.SetOverrideName(card.GetFileName());
		}
	}

}
