using System;
using System.Drawing;

namespace ZENNEFEN
{
	/// <summary>
	/// Description of IConnect.
	/// </summary>
	public interface IConnect
	{
		/// <summary>
		/// debug строка
		/// </summary>
		string deb
		{
			get;
			set;
		}

		/// <summary>
		/// ссылка на дочерний сегмент
		/// </summary>
		TwoBindPointElement forthTwoBind
		{
			get;
		}

		/// <summary>
		/// ссылка
		/// </summary>
		TwoBindPointElement backTwoBind
		{
			get;
		}
		
		/// <summary>
		/// второй номер
		/// </summary>
		/// <returns></returns>
		uint subNumber();

		/// <summary>
		/// присоединиться к дочернему сегменту сзади
		/// </summary>
		/// <param name="backPath_">дочерний сегмент</param>
		void ConnectPrev(IConnect backPath_);

		/// <summary>
		/// запрос конечной точки
		/// </summary>
		/// <returns>конечная точка</returns>
		PointF3D outPointF3D { get; }
		
		/// <summary>
		/// посылка сообщения
		/// </summary>
		/// <param name="nextElement">соединяемый вышестоящий сегмент</param>
		/// <param name="oldElement">запрос на коррекцию определённого прежде соединения</param>
		void CallConnectPrev(IConnect nextElement,IConnect oldElement);
		
		/// <summary>
		/// проход всей цепочки. в аргументе приём результата.
		/// </summary>
		/// <param name="name">имя</param>
		/// <param name="dg">делегат</param>
		/// <param name="p">результат</param>
		object DoUntilEnd(string[] name, SVent.AffectElement2[] dg, ref object p);
		
		/// <summary>
		/// проход до указанного участка
		/// </summary>
		/// <param name="This"></param>
		/// <param name="name"></param>
		/// <param name="dg"></param>
		/// <param name="p"></param>
		void DoUntilThis(object This, string name, SVent.AffectElement2 dg, ref object p);

		/// <summary>
		/// проход до края участка
		/// </summary>
		/// <param name="Backward"></param>
		/// <param name="name"></param>
		/// <param name="dg"></param>
		/// <param name="p"></param>
		object DoUntilEndOfCutOut(bool Backward, string name, SVent.AffectElement2 dg, ref object p);

		/// <summary>
		/// путь назад
		/// </summary>
		IConnect backPath { get; }

		/// <summary>
		/// точка вперёд
		/// </summary>
		Knot forthMK
		{
			get;
		}

		/// <summary>
		/// точка назад
		/// </summary>
		Knot backMK
		{
			get;
		}
		
		Dir3D backDir3D
		{
			get;
		}
		
		Dir3D forthDir3D
		{
			get;
		}
		
		#region окружения
		/// <summary>
		/// запрос массива указателей сегментов сзади (вопрос сверху вниз)
		/// </summary>
		/// <param name="elements">массив указателей</param>
		void backNeighbourhood(ref TwoBindPointElement[] elements);

		/// <summary>
		/// запрос массива указателей сегментов спереди (ответ снизу вверх)
		/// </summary>
		/// <param name="elements">массив указателей</param>
		void forthNeighbourhood(ref TwoBindPointElement[] elements);


		/// <summary>
		/// массив указателей на сегменты спереди, которыми затенён данный сегмент
		/// </summary>
		/// <param name="elements">найденный массив указателей</param>
		void forthMKInclude(ref System.Array elements);


		/// <summary>
		/// массив указателей на сегменты сзади, которыми затенён данный сегмент
		/// </summary>
		/// <param name="elements">найденный массив указателей</param>
		void backMKInclude(ref System.Array elements);

		#endregion окружения

		#region графика
		/// <summary>
		/// прорисовка сегмента в группе
		/// в параметрах передаётся конечная точка в системе координат подгруппы, а на выходе
		/// конечная точка всей чепочки сегментов, также на выходе охват участков
		/// </summary>
		/// <param name="graphics"></param>
		/// <param name="pointF3D">конечная точка в системе координат подгруппы</param>
		/// <param name="paintDir3D">направление беганья в данной плоскости</param>
		/// <param name="pen"></param>
		/// <param name="fragmentExtence">диапазон по номерам участков фрагмента всей группы</param>
		/// <param name="isCurrent">текущий сегмент или нет</param>
		/// <param name="first">порядковый номер текущего сегмента</param>
		/// <param name="IsFragmentWindow"></param>
		void DrawInGroup(Graphics graphics, ref PointF3D pointF3D, Dir3D paintDir3D, Pen pen, ref ExtenceF fragmentExtence, bool isCurrent, int first, bool IsFragmentWindow);
		
		#endregion графика

		#region внутрисекционная адресация
		/// <summary>
		/// This recomputes the output points forward from the given input point.
		/// </summary>
		void ResetOutPointsForth(PointF3D inPointF3D_);
		#endregion внутрисекционная адресация

		#region свойства
		/// <summary>
		/// завершение беганья
		/// </summary>
		bool IsLast();

		/// <summary>
		/// признак тонировки
		/// </summary>
		ConditionType conditionType
		{
			get;
			set;
		}
		#endregion свойства

		#region валидирование и расчёты
		/// <summary>
		/// снизу вверх (спереди назад)
		/// </summary>
		/// <param name="Backward"></param>
		/// <param name="Q"></param>
		/// <param name="chgQ">
		/// если Knot изменил Q задом наперёд, то
		/// возвращает его адрес, иначе - null
		/// </param>
		void setQ(bool Backward, ref float Q, ref object chgQ);
		
		/// <summary>
		/// расчёт нумерации сегментов, чтобы знать, что от кого далеко
		/// </summary>
		/// <param name="VNumber_">
		/// инкрементируется
		/// </param>
		void VNumerize(ref int VNumber_);
		
		/// <summary>
		/// расчёт статических характеристик цепочки
		/// </summary>
		/// <param name="forthP"></param>
		/// <param name="forthRL"></param>
		/// <param name="pass"></param>
		void SimpleCalc(out float forthP, out float forthRL, int pass);
		
		/// <summary>
		/// балансировка.
		/// </summary>
		bool Balance(int pass, bool MostFraught, ref GuiltyKnot guiltyKnot);
		
		#endregion валидирование и расчёты
	}
}
