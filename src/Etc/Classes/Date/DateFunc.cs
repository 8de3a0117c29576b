/*
 * Does calendar arithmetic on times packed as the decimal digits yyyyMMddHHmmss in a long.
 * getTimeSince adds seconds and carries upward through every field, and getTimeInterval returns
 * the signed seconds between two packed times; both use getDayForMonth for month lengths and leap
 * years.
 */
namespace Etc.Classes.Date
{
	public class DateFunc
	{
		public DateFunc () { }

		/// <summary>
		/// Applies the Gregorian leap rule, with century years leap only when divisible by 400. A
		/// month outside 1 to 12 returns 0, which getTimeInterval relies on when it asks for month
		/// 0.
		/// </summary>
		public static int getDayForMonth( int month, int year )
		{
			int day_of_month = 0;
			
			if ( month == 1 || month == 3 || month == 5 || month == 7 || month == 8 || month == 10 || month == 12 )
			{
				day_of_month = 31;
			}
			else if ( month == 4 || month == 6 || month == 9 || month == 11 )
			{
				day_of_month = 30;
			}
			else if ( month == 2 )
			{
				if( year % 4 == 0 )
				{
					if( year % 100 == 0 )
					{
						if( year % 400 == 0 )
						{
							day_of_month = 29;
						}
						else
						{
							day_of_month = 28;
						}
					}
					else
					{
						day_of_month = 29;
					}
				}
				else
				{
					day_of_month = 28;
				}
			}
			
			return day_of_month;
		}

		public static long getTimeSince( long _time, int _offset )
		{
			int year = (int) ( _time / 10000000000 );
			int month = (int) ( ( _time % 10000000000 ) / 100000000 );
			int day = (int) ( ( _time % 100000000 ) / 1000000 );
			int hour = (int) ( ( _time % 1000000 ) / 10000 );
			int minute = (int) ( ( _time % 10000 ) / 100 );
			int second = (int) ( _time % 100 );
			
			// Carries move up field by field: second 50 plus offset 15 gives 65, so minute gains 1
			// and second becomes 5.
			second += _offset;

			minute += second / 60;
			second %= 60;
			
			hour += minute / 60;
			minute %= 60;
			
			day += hour / 24;
			hour %= 24;
			
			// A large offset can push day past several months, so whole months are taken off until
			// it fits, with month 13 becoming January of the next year. Day 31 in a 30-day month
			// becomes day 1 of the next.
			while(true)
			{
				if(day > getDayForMonth(month, year))
				{
					day -= getDayForMonth(month, year);
					month++;
					
					if( month > 12 )
					{
						month = 1;
						year++;
					}
				}
				else
					break;
			}
			
			_time = year * 10000000000 + month * 100000000 + day * 1000000 + hour * 10000 + minute * 100 + second;
			
			return _time;
		}

		public static long getTimeInterval( long time1, long time2 )
		{
			// The inputs are ordered so that time1 is the earlier one, and the flag puts the sign
			// back at the end, giving a negative result when the first time is later.
			bool b_swapped;
			
			if( time1 > time2 )
			{
				long forSwap = time1;
				time1 = time2;
				time2 = forSwap;
				
				b_swapped = true;
			}
			else
				b_swapped = false;
			
			int year1 = (int) ( time1 / 10000000000 );
			int month1 = (int) ( ( time1 % 10000000000 ) / 100000000 );
			int day1 = (int) ( ( time1 % 100000000 ) / 1000000 );
			int hour1 = (int) ( ( time1 % 1000000 ) / 10000 );
			int minute1 = (int) ( ( time1 % 10000 ) / 100 );
			int second1 = (int) ( time1 % 100 );
			
			int year2 = (int) ( time2 / 10000000000 );
			int month2 = (int) ( ( time2 % 10000000000 ) / 100000000 );
			int day2 = (int) ( ( time2 % 100000000 ) / 1000000 );
			int hour2 = (int) ( ( time2 % 1000000 ) / 10000 );
			int minute2 = (int) ( ( time2 % 10000 ) / 100 );
			int second2 = (int) ( time2 % 100 );
			
			long interval = 0;
			int temp = 0;
			
			// Seconds, minutes and hours subtract with borrowing: a negative difference adds 60
			// (or 24) and takes one from the next field of the later time.
			temp = second2 - second1;
			
			if( temp < 0 )
			{
				temp = 60 + temp;
				
				minute2--;
			}
			
			interval += temp;
			
			temp = minute2 - minute1;
			
			if( temp < 0 )
			{
				temp = 60 + temp;
				
				hour2--;
			}
			
			interval += temp * 60;
			
			temp = hour2 - hour1;
			
			if( temp < 0 )
			{
				temp = 24 + temp;
				
				day2--;
			}
			
			interval += temp * 60 * 60;
			
			// Turns day of month into day of year by adding every earlier month. For month 3, the
			// lengths of months 1 and 2 are added; i-1 is 0 on the first pass and adds nothing.
			for( int i=1; i<=month1; i++ )
			{
				if( month1 < 2 )
				{
					break;
				}
				
				day1 += getDayForMonth( i-1, year1 );
			}
			
			for( int i=1; i<=month2; i++ )
			{
				if( month2 < 2 )
				{
					break;
				}
				
				day2 += getDayForMonth( i-1, year2 );
			}
			
			long interval_day = 0;
			
			if( year1 == year2 )
			{
				interval_day = day2 - day1;
				interval += interval_day * 24 * 60 * 60;
			}
			else
			{
				// Across years, day1 becomes the days left in its year, so interval_day is those
				// days plus the day of year in year2.
				if( year1 % 4 == 0 )
				{
					if( year1 % 100 == 0 )
					{
						if( year1 % 400 == 0 )
						{
							day1 = 366 - day1;
						}
						else
						{
							day1 = 365 - day1;
						}
					}
					else
					{
						day1 = 366 - day1;
					}
				}
				else
				{
					day1 = 365 - day1;
				}
				
				interval_day = day1 + day2;
				interval += interval_day * 24 * 60 * 60;
				
				// Each whole year between the two adds 365 days, and the loop below adds one more
				// for each leap year among them.
				interval_day = year2 - year1 - 1;
				interval += interval_day * 365 * 24 * 60 * 60;
				
				if( year2 - year1 > 1 )
				{
					year1++;
					
					interval_day = 24 * 60 * 60;
					
					for( int i=year1; i<year2; i++ )
					{
						if( i % 4 == 0 )
						{
							if( i % 100 != 0 )
							{
								interval += interval_day;
							}
							else
							{
								if( i % 400 == 0 )
									interval += interval_day;
							}
						}
					}
				}
			}
			
			if( b_swapped == true )
				interval = -interval;
			
			return interval;
		}
	}
}
