/*
 * Declares one empty PieceSKU subclass per piece kind. Each has only a public parameterless
 * constructor and adds no fields, properties or overrides, so all behaviour comes from PieceSKU.
 * Any difference between two pieces here lies only in which type they are.
 */
using DravoVik.Pieces;

namespace Zoo
{
	/// <summary>
	/// Like every class in this file, the constructor takes no arguments and does nothing beyond
	/// running the base constructor. Renaming or removing a class changes which piece types exist.
	/// </summary>
	public class AbbyGiraffe : PieceSKU
	{
		public AbbyGiraffe()
		{
		}
	}

	public class AcornChipmunk : PieceSKU
	{
		public AcornChipmunk()
		{
		}
	}

	public class AlbusCloud : PieceSKU
	{
		public AlbusCloud()
		{
		}
	}

	public class AllyGator : PieceSKU
	{
		public AllyGator()
		{
		}
	}

	public class Annie : PieceSKU
	{
		public Annie()
		{
		}
	}

	public class Apple : PieceSKU
	{
		public Apple()
		{
		}
	}

	public class Astrid : PieceSKU
	{
		public Astrid()
		{
		}
	}

	public class BachPeacock : PieceSKU
	{
		public BachPeacock()
		{
		}
	}

	public class Banana : PieceSKU
	{
		public Banana()
		{
		}
	}

	public class BobbyCloud : PieceSKU
	{
		public BobbyCloud()
		{
		}
	}

	public class Bone : PieceSKU
	{
		public Bone()
		{
		}
	}

	public class Broccoli : PieceSKU
	{
		public Broccoli()
		{
		}
	}

	public class BubbleTea : PieceSKU
	{
		public BubbleTea()
		{
		}
	}

	public class Burger : PieceSKU
	{
		public Burger()
		{
		}
	}

	public class Burrito : PieceSKU
	{
		public Burrito()
		{
		}
	}

	public class CharliePenguin : PieceSKU
	{
		public CharliePenguin()
		{
		}
	}

	public class CharlotteHippo : PieceSKU
	{
		public CharlotteHippo()
		{
		}
	}

	public class Cheese : PieceSKU
	{
		public Cheese()
		{
		}
	}

	public class ChrissyStarfish : PieceSKU
	{
		public ChrissyStarfish()
		{
		}
	}

	public class Coconut : PieceSKU
	{
		public Coconut()
		{
		}
	}

	public class Coffee : PieceSKU
	{
		public Coffee()
		{
		}
	}

	public class Coin : PieceSKU
	{
		public Coin()
		{
		}
	}

	public class ColeKoala : PieceSKU
	{
		public ColeKoala()
		{
		}
	}

	public class Cookie : PieceSKU
	{
		public Cookie()
		{
		}
	}

	public class CookieGorilla : PieceSKU
	{
		public CookieGorilla()
		{
		}
	}

	public class CottonCandy : PieceSKU
	{
		public CottonCandy()
		{
		}
	}

	public class CrackersParrot : PieceSKU
	{
		public CrackersParrot()
		{
		}
	}

	public class CupcakeChocolate : PieceSKU
	{
		public CupcakeChocolate()
		{
		}
	}

	public class CupcakeVanilla : PieceSKU
	{
		public CupcakeVanilla()
		{
		}
	}

	public class DigiCam : PieceSKU
	{
		public DigiCam()
		{
		}
	}

	public class Drumstick : PieceSKU
	{
		public Drumstick()
		{
		}
	}

	public class EmSeal : PieceSKU
	{
		public EmSeal()
		{
		}
	}

	public class EnergyDrink : PieceSKU
	{
		public EnergyDrink()
		{
		}
	}

	public class Fries : PieceSKU
	{
		public Fries()
		{
		}
	}

	public class GemBlue : PieceSKU
	{
		public GemBlue()
		{
		}
	}

	public class GemOrange : PieceSKU
	{
		public GemOrange()
		{
		}
	}

	public class GemRed : PieceSKU
	{
		public GemRed()
		{
		}
	}

	public class GoldenIdol : PieceSKU
	{
		public GoldenIdol()
		{
		}
	}

	public class GumballBlue : PieceSKU
	{
		public GumballBlue()
		{
		}
	}

	public class GumballRed : PieceSKU
	{
		public GumballRed()
		{
		}
	}

	public class GumballYellow : PieceSKU
	{
		public GumballYellow()
		{
		}
	}

	public class Harvey : PieceSKU
	{
		public Harvey()
		{
		}
	}

	public class HatCrown : PieceSKU
	{
		public HatCrown()
		{
		}
	}

	public class HatPanda : PieceSKU
	{
		public HatPanda()
		{
		}
	}

	public class HatPeacock : PieceSKU
	{
		public HatPeacock()
		{
		}
	}

	public class HatPith : PieceSKU
	{
		public HatPith()
		{
		}
	}

	public class HatTiara : PieceSKU
	{
		public HatTiara()
		{
		}
	}

	public class HatTiger : PieceSKU
	{
		public HatTiger()
		{
		}
	}

	public class HatToqueBlue : PieceSKU
	{
		public HatToqueBlue()
		{
		}
	}

	public class HatZebra : PieceSKU
	{
		public HatZebra()
		{
		}
	}

	public class HatZooStaff : PieceSKU
	{
		public HatZooStaff()
		{
		}
	}

	public class HayClump : PieceSKU
	{
		public HayClump()
		{
		}
	}

	public class HilahKangaroo : PieceSKU
	{
		public HilahKangaroo()
		{
		}
	}

	public class Hotdog : PieceSKU
	{
		public Hotdog()
		{
		}
	}

	public class IceCreamOneScoop : PieceSKU
	{
		public IceCreamOneScoop()
		{
		}
	}

	public class IceCreamTwoScoops : PieceSKU
	{
		public IceCreamTwoScoops()
		{
		}
	}

	public class IkeSeal : PieceSKU
	{
		public IkeSeal()
		{
		}
	}

	public class ImogenBear : PieceSKU
	{
		public ImogenBear()
		{
		}
	}

	public class Jack : PieceSKU
	{
		public Jack()
		{
		}
	}

	public class JamesLion : PieceSKU
	{
		public JamesLion()
		{
		}
	}

	public class JanetStarfish : PieceSKU
	{
		public JanetStarfish()
		{
		}
	}

	public class JiaTiger : PieceSKU
	{
		public JiaTiger()
		{
		}
	}

	public class Jinja : PieceSKU
	{
		public Jinja()
		{
		}
	}

	public class Kiki : PieceSKU
	{
		public Kiki()
		{
		}
	}

	public class Larry : PieceSKU
	{
		public Larry()
		{
		}
	}

	public class Lorenzo : PieceSKU
	{
		public Lorenzo()
		{
		}
	}

	public class Mango : PieceSKU
	{
		public Mango()
		{
		}
	}

	public class MiaLemur : PieceSKU
	{
		public MiaLemur()
		{
		}
	}

	public class MrPeanuts : PieceSKU
	{
		public MrPeanuts()
		{
		}
	}

	public class MrTeenyMonkey : PieceSKU
	{
		public MrTeenyMonkey()
		{
		}
	}

	public class NeemSnake : PieceSKU
	{
		public NeemSnake()
		{
		}
	}

	public class Neville : PieceSKU
	{
		public Neville()
		{
		}
	}

	public class NoahRhino : PieceSKU
	{
		public NoahRhino()
		{
		}
	}

	public class NoraLion : PieceSKU
	{
		public NoraLion()
		{
		}
	}

	public class Nutmeg : PieceSKU
	{
		public Nutmeg()
		{
		}
	}

	public class OliviaKangaroo : PieceSKU
	{
		public OliviaKangaroo()
		{
		}
	}

	public class Orange : PieceSKU
	{
		public Orange()
		{
		}
	}

	public class OwenElephant : PieceSKU
	{
		public OwenElephant()
		{
		}
	}

	public class Peach : PieceSKU
	{
		public Peach()
		{
		}
	}

	public class Peanuts : PieceSKU
	{
		public Peanuts()
		{
		}
	}

	public class Pear : PieceSKU
	{
		public Pear()
		{
		}
	}

	public class Penny : PieceSKU
	{
		public Penny()
		{
		}
	}

	public class PetfoodBigcat : PieceSKU
	{
		public PetfoodBigcat()
		{
		}
	}

	public class PetfoodFish : PieceSKU
	{
		public PetfoodFish()
		{
		}
	}

	public class PetfoodMonkey : PieceSKU
	{
		public PetfoodMonkey()
		{
		}
	}

	public class PinchyCrab : PieceSKU
	{
		public PinchyCrab()
		{
		}
	}

	public class Pineapple : PieceSKU
	{
		public Pineapple()
		{
		}
	}

	public class Poop : PieceSKU
	{
		public Poop()
		{
		}
	}

	public class PopCola : PieceSKU
	{
		public PopCola()
		{
		}
	}

	public class Popcorn : PieceSKU
	{
		public Popcorn()
		{
		}
	}

	public class PopGrape : PieceSKU
	{
		public PopGrape()
		{
		}
	}

	public class PopLemon : PieceSKU
	{
		public PopLemon()
		{
		}
	}

	public class PopOrange : PieceSKU
	{
		public PopOrange()
		{
		}
	}

	public class PopSoda : PieceSKU
	{
		public PopSoda()
		{
		}
	}

	public class PopTropical : PieceSKU
	{
		public PopTropical()
		{
		}
	}

	public class Pretzel : PieceSKU
	{
		public Pretzel()
		{
		}
	}

	public class Remy : PieceSKU
	{
		public Remy()
		{
		}
	}

	public class Robin : PieceSKU
	{
		public Robin()
		{
		}
	}

	public class Rosie : PieceSKU
	{
		public Rosie()
		{
		}
	}

	public class Rowan : PieceSKU
	{
		public Rowan()
		{
		}
	}

	public class Salad : PieceSKU
	{
		public Salad()
		{
		}
	}

	public class Sebastian : PieceSKU
	{
		public Sebastian()
		{
		}
	}

	public class ShakeChocolate : PieceSKU
	{
		public ShakeChocolate()
		{
		}
	}

	public class ShakeStrawberry : PieceSKU
	{
		public ShakeStrawberry()
		{
		}
	}

	public class ShakeVanilla : PieceSKU
	{
		public ShakeVanilla()
		{
		}
	}

	public class Smoothie : PieceSKU
	{
		public Smoothie()
		{
		}
	}

	public class SoftServeBerry : PieceSKU
	{
		public SoftServeBerry()
		{
		}
	}

	public class SoftServeChocolate : PieceSKU
	{
		public SoftServeChocolate()
		{
		}
	}

	public class SoftServeVanilla : PieceSKU
	{
		public SoftServeVanilla()
		{
		}
	}

	/// <summary>
	/// StoneBlock1 and StoneBlock2 declare nothing, so they differ only by type. Code that keys on
	/// the type treats them as separate pieces.
	/// </summary>
	public class StoneBlock1 : PieceSKU
	{
		public StoneBlock1()
		{
		}
	}

	public class StoneBlock2 : PieceSKU
	{
		public StoneBlock2()
		{
		}
	}

	public class SubSandwich : PieceSKU
	{
		public SubSandwich()
		{
		}
	}

	public class SundaeBanana : PieceSKU
	{
		public SundaeBanana()
		{
		}
	}

	public class SundaeChocolate : PieceSKU
	{
		public SundaeChocolate()
		{
		}
	}

	public class Taco : PieceSKU
	{
		public Taco()
		{
		}
	}

	public class Taiyaki : PieceSKU
	{
		public Taiyaki()
		{
		}
	}

	public class Toiletpaper : PieceSKU
	{
		public Toiletpaper()
		{
		}
	}

	public class Tom : PieceSKU
	{
		public Tom()
		{
		}
	}

	public class Tomato : PieceSKU
	{
		public Tomato()
		{
		}
	}

	public class ToyBot : PieceSKU
	{
		public ToyBot()
		{
		}
	}

	public class ToyElephant : PieceSKU
	{
		public ToyElephant()
		{
		}
	}

	public class ToyFox : PieceSKU
	{
		public ToyFox()
		{
		}
	}

	public class ToyLion : PieceSKU
	{
		public ToyLion()
		{
		}
	}

	public class ToyRainbow : PieceSKU
	{
		public ToyRainbow()
		{
		}
	}

	public class ToySloth : PieceSKU
	{
		public ToySloth()
		{
		}
	}

	public class ToySquid : PieceSKU
	{
		public ToySquid()
		{
		}
	}

	public class ToyTiger : PieceSKU
	{
		public ToyTiger()
		{
		}
	}

	public class TrippStarfish : PieceSKU
	{
		public TrippStarfish()
		{
		}
	}

	public class VictoriaLion : PieceSKU
	{
		public VictoriaLion()
		{
		}
	}

	public class WaterBottle : PieceSKU
	{
		public WaterBottle()
		{
		}
	}

	public class Watermelon : PieceSKU
	{
		public Watermelon()
		{
		}
	}

	public class WellingtonParrot : PieceSKU
	{
		public WellingtonParrot()
		{
		}
	}

	public class XavierZebra : PieceSKU
	{
		public XavierZebra()
		{
		}
	}

	public class YunaTiger : PieceSKU
	{
		public YunaTiger()
		{
		}
	}
}
