using System;
using System.Security;

namespace EvraRen.Presenter.Base {
  /// <summary>
  /// Builds ARGB colour schemes for value levels, packed as uint with alpha in the top byte and
  /// blue in the low byte.
  /// </summary>
  public static class CommonUtils {
    /// <summary>
    /// ARGB - последние 4 байта числа uint, которые соответствуют компонентам цвета.
    /// </summary>
    /// <param name="levelCount">Количество уровней от синего к красному (не считая белого и черного).</param>
    /// <param name="alphaValue">Величина прозрачности, которая будет иметь элементы схемы.</param>
    /// <param name="hueRange">Диапазон цветов (от 0 градусов (красный) до 360 (красный)).</param>
    /// <returns>Массив цветов от черного (0-ой элемент) через оттенки от синего к красному
    /// до белого (последний элемент), все с одинаковой прозрачностью.</returns>
    public static uint[] GetSimpleColorScheme(int levelCount, double alphaValue, double hueRange) {
      // At least two levels are needed, since the hue step divides by levelCount - 1.
      if (levelCount < 2) {
        throw new ArgumentException("levelCount < 2");
      }
      if (alphaValue < 0 || alphaValue > 1) {
        throw new ArgumentException("alphaValue < 0 || alphaValue > 1");
      }

      //центр диапазона тонов (0 градусов - красный цвет)
      const double range = 120;
      const int stripCount = 2;

      //начальный угол
      var hueStart = range + hueRange / 2.0;
      //шаг в зависимости от угла
      var hueStep = -hueRange / (levelCount - 1);

      // alphaValue 1.0 gives 256 before clamping, so FloatingToByte caps it at 255.
      var a = FloatingToByte(alphaValue);

      // Two extra slots: index 0 is black and the last index is white, so levelCount 10 gives 12
      // entries with the hues at indices 1..10.
      var colorScheme = new uint[levelCount + stripCount];
      colorScheme[0] = CombineChannels(a, 0, 0, 0);
      colorScheme[colorScheme.Length - 1] = CombineChannels(a, 255, 255, 255);
      for (int i = 0; i < levelCount; i++) {
        double hue = hueStart + i * hueStep;
        colorScheme[i + 1] = Hsva2Argb(hue, 1, 1, a);
      }

      return colorScheme;
    }

    /// <summary>
    /// Функция конвертации HSVA в ARGB
    /// </summary>
    /// <param name="h">Hue (тон) от 0 до 360.</param>
    /// <param name="s">Saturaton (насыщенность) от 0 до 1.</param>
    /// <param name="v">Value (яркость) от 0 до 1.</param>
    /// <param name="a">Alpha (прозрачность) от 0 до 255.</param>
    /// <returns></returns>
    private static uint Hsva2Argb(double h, double s, double v, uint a) {
      //Диапазон Hue разбит на 6 секторов (6 * 60 = 360)
      int hi = (int)Math.Floor(h / 60);
      //Значения следующих компонентов показывают насколько сместина текущий сектор в направлении следующего
      double f = h / 60 - hi;
      //номер сектора от 0 до 5
      hi = hi % 6;
      // A hue below zero (when hueRange exceeds 240) gives a negative remainder; adding 6 keeps
      // the sector in 0..5 so the switch matches.
      if (hi < 0) {
        hi += 6;
      }
      //Compute a few constants that will be used in the calculation below      
      var p = FloatingToByte(v * (1 - s));
      var q = FloatingToByte(v * (1 - f * s));
      var t = FloatingToByte(v * (1 - (1 - f) * s));
      var w = FloatingToByte(v);
      //Указываем rgb компоненты
      switch (hi) {
        case 0:
        return CombineChannels(a, w, t, p);
        case 1:
        return CombineChannels(a, q, w, p);
        case 2:
        return CombineChannels(a, p, w, t);
        case 3:
        return CombineChannels(a, p, q, w);
        case 4:
        return CombineChannels(a, t, p, w);
        case 5:
        return CombineChannels(a, w, p, q);
      }

      // Unreachable after the sector is normalised to 0..5; it only satisfies the compiler's need
      // for a return path.
      throw new InvalidOperationException();

    }
    /// <summary>
    /// Перевод числа с плавающей точкой от 0 до 1 в значение компоненты цвета от 0 до 255.
    /// </summary>
    /// <param name="val">Число для перевода.</param>
    /// <returns>Значение от 0 до 255.</returns>
    private static uint FloatingToByte(double val) {
      // Scaling by 256 and flooring spreads 0..1 evenly over 256 buckets; only exactly 1.0 reaches
      // 256, which is clamped. Values outside 0..1 are not checked here.
      var result = (uint)Math.Floor(256 * val);
      if (result == 256) {//проверочка ..
        result = 255;
      }

      return result;
    }

    /// <summary>
    /// Формируем 32 битное значение цвета из 8 битных компонент
    /// </summary>
    /// <param name="a"> прозрачность</param>
    /// <param name="r">красный цвет</param>
    /// <param name="g">зелёный цвет</param>
    /// <param name="b">синий цвет</param>
    /// <returns>32битное значение цвета</returns>
    private static uint CombineChannels(uint a, uint r, uint g, uint b) {
      // Each channel must already be in 0..255, or its bits spill into the neighbouring channel.
      return (a << 24) | (r << 16) | (g << 8) | b;
    }
  }
}
