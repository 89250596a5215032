/*
 * Holds the player's per-car data as a plain object whose constructor publishes itself as the
 * static instance. It builds one CarData per configured car in config order and applies any stored
 * colour choice. Each CarData combines the config's base stats with upgrade levels, either loaded
 * from LocalDB or taken from a racer entry, times the config's per-level increments.
 */
using UnityEngine;
using System.Collections.Generic;

public class XUser  {

		
	public	static	XUser	instance;

	public		int	ID;
	public		string	userName;

	private	List<CarData>	cars;
	public	int[][]			matchRecords;



	public	XUser () {
		instance = this;

		XGameConfigs.Car cfgCar = null;
		int numOfCars = XGameConfigs.instance.cars.Count;
		cars = new List<CarData>(numOfCars);

		for ( int i = 0 ; i < numOfCars ; i++ ) {
			cfgCar = XGameConfigs.instance.cars[i];
			cars.Add ( new CarData(cfgCar) );

			// A stored value of -1 means no choice, so the config colour is kept and its index
			// looked up. Values above 9 give a clear colour, and others index the global colour
			// table.
			int color	= LocalDB.getCarCurSTATE(i,LocalDB.UpStateCar.COLOR);
			if(color !=-1 ){
				// This writes to the shared config car, so the config itself carries the chosen
				// colour afterwards.
				if(color>9)
					cfgCar.color = Color.clear;
				else
					cfgCar.color = XGlobal.instance.carColors[color];
				cars[i].color = cfgCar.color;
				cars[i].carColor	= color;
			}else{
				cars[i].color = cfgCar.color;	
				cars[i].carColor	= GarageScene.getColorIdx(cfgCar.color);
			}
		}//end for
	}

	

	public	CarData	GetCarData(int index) {
		return	cars[index];
	}

	public  List<CarData>	getCarDataList(){
		return cars;	
	}

	/// <summary>
	/// matchRecords is indexed first by difficulty, then by index.
	/// </summary>
	public  int	GetMatchStars(int difficulty,int index){
		return	matchRecords[difficulty][index];
	}

	
	private	void	ReadConfig() {

	
	}


	public	class	CarData {

		public	int	index;
		public	int	topSpeedLevel;
		public	int	accLevel;
		public	int	nosSpeedLevel;
		public	int	handleLevel;
		public	Color	color;
		public	string	carName;
		public	int	carWheel;
		public	int	carTail;
		public	int carColor;
			
		public	XGameConfigs.CarRange	carRange	=	XGameConfigs.CarRange.A;
		
		private	XGameConfigs.Car cfg;
		
		/// <summary>
		/// The index comes from the car's position in the config list, and updateCarProperty then
		/// loads its levels from LocalDB by that index.
		/// </summary>
		public	CarData(XGameConfigs.Car cfgCar) {
			cfg = cfgCar;
			index = XGameConfigs.instance.cars.IndexOf(cfgCar);
			color = cfgCar.color;
			carName = cfgCar.name;
			carRange = cfgCar.carRangeId;

			updateCarProperty();
		}
		
		public	CarData(XGameConfigs.Racer racer) {
			index = XGlobal.instance.getCarIdxByName( racer.carName );
			color	=	racer.carColor;
			

			cfg = XGameConfigs.instance.cars[index];

		
			carName = cfg.name;
			carRange = cfg.carRangeId;
			// A positive performance value is turned into one level that all four stats share;
			// otherwise each level is copied from the racer.
			if ( racer.performance > 0 ) {
				int level = XGlobal.instance.getCarPerformanceLevel( index , racer.performance );
				topSpeedLevel = level;
				accLevel = level;
				nosSpeedLevel = level;
				handleLevel = level;
			}else {
				topSpeedLevel = racer.topSpdLevel;
				accLevel = racer.accLevel;
				nosSpeedLevel = racer.nosSpdLevel;
				handleLevel = racer.handleLevel;
			}
		}

		public	float	TopSpeed {
			get {
				// Each stat is its base plus level times its per-level step; for example, a base
				// of 200, level 3 and a step of 5 give 215.
				return	cfg.topSpeed + topSpeedLevel * XGameConfigs.instance.topSpeedPerLevel;
			}
		}
		
		public	float	Acc {
			get {
				return	cfg.acc + accLevel * XGameConfigs.instance.accPerLevel;
			}
		}
		
		public	float	NosSpeed {
			get {
				return	cfg.nosSpeed + nosSpeedLevel * XGameConfigs.instance.nosSpeedPerLevel;
			}
		}
		
		public	float	Handle {
			get {
				return	cfg.handle + handleLevel * XGameConfigs.instance.handlePerLevel;
			}
		}

		public	void	updateCarProperty() {
			topSpeedLevel = LocalDB.getCarTopSpeedLevel(index);
			accLevel = LocalDB.getCarAccLevel(index);
			nosSpeedLevel = LocalDB.getCarNosSpeedLevel(index);
			handleLevel = LocalDB.getCarHandleLevel(index);

		}
	}


	public	class	Match {
		public	int	stars;
	}
	
	 

}
