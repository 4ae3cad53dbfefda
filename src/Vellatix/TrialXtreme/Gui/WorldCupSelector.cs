namespace Vellatix.TrialXtreme.Gui
{
	using UnityEngine;
	
	using Vellatix.Gui;
	
	
	/// <summary>
	/// Picks a world-cup frame layout from the number of entries in countries16.
	/// </summary>
	public class WorldCupSelector : MonoBehaviour 
	{
		// --------------------------------------------------------------------
		// -- S T A T I C    P U B L I C
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------



		// --------------------------------------------------------------------
		// -- P U B L I C
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------


		// --------------------------------------------------------------------
		// -- S T A T I C    P R O T E C T E D
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------



		// --------------------------------------------------------------------
		// -- P R O T E C T E D
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------
	
	
		// --------------------------------------------------------------------
		// -- S T A T I C    P R I V A T E
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------
	
	
		// --------------------------------------------------------------------
		// -- P R I V A T E
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------
		


		// --------------------------------------------------------------------
		// -- I N S P E C T O R    E X P O S E D
		// -- P R O P E R T I E S
		// --------------------------------------------------------------------
        [SerializeField]
        UIFrameInfo _worldCup;

        /// <summary>
        /// Layout for an eight-entry cup. _worldCup above covers sixteen.
        /// </summary>
        [SerializeField]
        UIFrameInfo _worldCup8;

        [SerializeField]
        UIFrameInfo _worldCup4;



        // --------------------------------------------------------------------
		// -- U N I T Y
		// -- M E T H O D S
		// --------------------------------------------------------------------
		
		
		// --------------------------------------------------------------------
		// -- C U S T O M
		// -- M E T H O D S
		// --------------------------------------------------------------------
        public UIFrameInfo SelectWorldCup( WorldCup cup )
        {
            // Only exact counts 16, 8 and 4 match. For example, a cup with 8 entries gets
            // _worldCup8. A null cup throws here.
            if ( cup.countries16.Count == 16 )
            {
                return _worldCup;
            }

            if ( cup.countries16.Count == 8 )
            {
                return _worldCup8;
            }

            if ( cup.countries16.Count == 4 )
            {
                return _worldCup4;
            }

            // Any other count, including 0 or 12, yields null, so callers must handle a missing
            // frame.
            return null;
        }

		
		// --------------------------------------------------------------------
		// -- G E T T E R S
		// -- &
		// -- S E T T E R S
		// --------------------------------------------------------------------
		
		
		// --------------------------------------------------------------------
		// -- E V E N T     H A N D L E R S
		// --------------------------------------------------------------------
		
	}
}
