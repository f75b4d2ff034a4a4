/*
 * Defines tagged unions as readonly structs. Either holds one of two types, tagged by a bool, and
 * the OneOf family holds one of two to six types, tagged by a byte index. Each constructor stores
 * its value in that type's own field and sets the tag. The tag then decides which handler Case,
 * Match or Switch calls and which TryGetValue overload returns true. A default-initialised
 * instance carries tag false or 0, so it reads as the R case of Either or the T0 case of OneOf,
 * holding that type's default value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Shared {
    /// <summary>
    /// A C# union with a similar interface to the OneOf library.
    /// <para>Use the explicit constructors to deny intermediate type conversion (implicit 9 ints in a row).
    /// Don't use `object` unless that is necessarily one of your types.</para>
    /// </summary>
    public readonly struct Either<L, R> {
        /// <summary>
        /// Returns true if the value was set, and ouputs it to <paramref name="value"/>.
        /// </summary>
        public bool TryGetValue(out L value) {
            // Succeeds only for the left case. Otherwise value gets default(L), because an out
            // parameter must be assigned on every path.
            if(isLeft) {
                value = left;
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Returns true if the value was set, and ouputs it to <paramref name="value"/>.
        /// </summary>
        public bool TryGetValue(out R value) {
            // Mirrors the left overload. A default Either has isLeft false, so for it this returns
            // true with default(R).
            if(!isLeft) {
                value = right;
                return true;
            }
            value = default;
            return false;
        }


        /// <summary>
        /// Runs exactly one of the two actions, chosen by isLeft, and never invokes the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Case(Action<L> actionL, Action<R> actionR) {
            if(isLeft) {
                actionL(left);
            }
            else {
                actionR(right);
            }
        }

        /// <summary>
        /// Returns whatever the chosen function returns. For an Either&lt;int, string&gt; built
        /// from 3, Case(i =&gt; i * 2, s =&gt; s.Length) gives 6.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public RESULT Case<RESULT>(Func<L, RESULT> actionL, Func<R, RESULT> actionR) {
            if(isLeft) {
                return actionL(left);
            }
            else {
                return actionR(right);
            }
        }

        /// <summary>
        /// Returns the chosen function's task as is, without awaiting it. An exception thrown
        /// before that function hands back its task therefore surfaces from Case itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Task<RESULT> Case<RESULT>(Func<L, Task<RESULT>> actionL, Func<R, Task<RESULT>> actionR) {
            if(isLeft) {
                return actionL(left);
            }
            else {
                return actionR(right);
            }
        }

        /// <summary>
        /// Works like the Task overload but passes the chosen ValueTask back untouched, so the
        /// caller still awaits or consumes it only once.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public ValueTask<RESULT> Case<RESULT>(Func<L, ValueTask<RESULT>> actionL, Func<R, ValueTask<RESULT>> actionR) {
            if(isLeft) {
                return actionL(left);
            }
            else {
                return actionR(right);
            }
        }

        /// <summary>
        /// Two Eithers are equal only when they hold the same side and the held values match. The
        /// two-argument Equals is object.Equals, which treats two nulls as equal and otherwise
        /// calls the first value's Equals. Any object that is not this exact Either type gives
        /// false.
        /// </summary>
        public override bool Equals(object? obj) {
            if(obj is Either<L, R> either) {
                return isLeft == either.isLeft &&
                       ((isLeft && Equals(left, either.left)) || (!isLeft && Equals(right, either.right)));
            }
            return false;
        }

        /// <summary>
        /// XORs the side flag into the held value's hash, so Eithers that are equal under Equals
        /// also hash alike, provided the held type's hash agrees with its own Equals.
        /// </summary>
        public override int GetHashCode() => isLeft.GetHashCode() ^ (isLeft ? left!.GetHashCode() : right!.GetHashCode());

        /// <summary>
        /// Only the field on the side named by isLeft carries data; each constructor leaves the
        /// other at its default.
        /// </summary>
        private readonly L left;
        private readonly R right;
        private readonly bool isLeft;

        /// <summary>
        /// Assigns left explicitly so that every struct field is definitely assigned before the
        /// constructor returns.
        /// </summary>
        public Either(R value) {
            isLeft = false;
            left = default;
            right = value;
        }

        /// <summary>
        /// Sets isLeft true. No member changes the flag afterwards, so the side is fixed at
        /// construction.
        /// </summary>
        public Either(L value) {
            isLeft = true;
            right = default;
            left = value;
        }

        /// <summary>
        /// Lets a plain L or R be passed where an Either is expected. Each conversion just calls
        /// the matching constructor.
        /// </summary>
        public static implicit operator Either<L, R>(L value) => new(value);
        public static implicit operator Either<L, R>(R value) => new(value);

        /// <summary>
        /// Prints the held value, or Empty when that value or its ToString is null. A default
        /// Either&lt;int, string&gt; holds a null right value and so prints Empty.
        /// </summary>
        public override string ToString() => (isLeft ? left?.ToString() : right?.ToString()) ?? "Empty";
    }

    /// <summary>
    /// A struct implementation of a typed union of 2 types.
    /// </summary>
    public readonly struct OneOf<T0, T1> {
        /// <summary>
        /// Only the field chosen by index holds the stored value; the other stays at its default.
        /// </summary>
        private readonly T0 value0;
        private readonly T1 value1;
        /// <summary>
        /// Case tag: 0 selects value0 and 1 selects value1. It is read-only, so an instance never
        /// switches cases.
        /// </summary>
        private readonly byte index;

        /// <summary>
        /// Leaves index at its default 0, which is the T0 tag. default(OneOf&lt;T0, T1&gt;)
        /// therefore also reads as T0.
        /// </summary>
        public OneOf(T0 value)
            => this.value0 = value;

        /// <summary>
        /// Setting index to 1 is what makes every other member read value1.
        /// </summary>
        public OneOf(T1 value) {
            this.value1 = value;
            this.index = 1;
        }

        /// <summary>
        /// Calls the handler for the stored case and returns its result. For OneOf&lt;int,
        /// string&gt; made from "ab", Match(i =&gt; i, s =&gt; s.Length) yields 2. The throwing arm
        /// is reached by no constructor, since they set index only to 0 or 1.
        /// </summary>
        public R Match<R>(Func<T0, R> handler0, Func<T1, R> handler1)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Returns the selected handler's task without awaiting it, so exceptions and completion
        /// belong to that task.
        /// </summary>
        public Task<R> Match<R>(Func<T0, Task<R>> handler0, Func<T1, Task<R>> handler1)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Statement form of Match: runs the one matching action and returns nothing. Any other tag
        /// throws NotSupportedException with a message such as T2.
        /// </summary>
        public void Switch(Action<T0> handler0, Action<T1> handler1) {
            switch(index) {
                case 0: handler0(value0); break;
                case 1: handler1(value1); break;
                default: throw new NotSupportedException("T" + index);
            }
        }

        /// <summary>
        /// Async form of Switch. The task from the chosen handler is handed back directly.
        /// </summary>
        public Task SwitchAsync(Func<T0, Task> handler0, Func<T1, Task> handler1)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Resets value first because it must be assigned on every path; default! only silences the
        /// nullable warning for reference types.
        /// </summary>
        public bool TryGetValue(out T0 value) {
            value = default!;
            if(index != 0) return false;
            value = value0;
            return true;
        }
        /// <summary>
        /// True only when index is 1. Otherwise value stays default(T1).
        /// </summary>
        public bool TryGetValue(out T1 value) {
            value = default!;
            if(index != 1) return false;
            value = value1;
            return true;
        }

        /// <summary>
        /// Prefixes the value with its case position, so OneOf&lt;int, string&gt; built from 5
        /// prints T0: 5. A null held value prints just the prefix, because string concatenation
        /// turns null into an empty string.
        /// </summary>
        public override string ToString() {
            return index switch {
                0 => "T0: " + value0,
                1 => "T1: " + value1,
                _ => "?",
            };
        }
    }

    /// <summary>
    /// A struct implementation of a typed union of 3 types.
    /// </summary>
    public readonly struct OneOf<T0, T1, T2> {
        private readonly T0 value0;
        private readonly T1 value1;
        private readonly T2 value2;
        /// <summary>
        /// Tags 0 to 2 select value0 to value2.
        /// </summary>
        private readonly byte index;

        /// <summary>
        /// As in the two-type union, index stays 0, so default instances read as T0.
        /// </summary>
        public OneOf(T0 value)
            => this.value0 = value;

        public OneOf(T1 value) {
            this.value1 = value;
            this.index = 1;
        }

        /// <summary>
        /// Tag 2 marks the T2 case.
        /// </summary>
        public OneOf(T2 value) {
            this.value2 = value;
            this.index = 2;
        }

        /// <summary>
        /// One handler per type, picked by index. An instance built from a T2 runs only handler2
        /// and returns its result.
        /// </summary>
        public R Match<R>(Func<T0, R> handler0, Func<T1, R> handler1, Func<T2, R> handler2)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Task-returning Match, which passes the selected handler's task straight back.
        /// </summary>
        public Task<R> Match<R>(Func<T0, Task<R>> handler0, Func<T1, Task<R>> handler1, Func<T2, Task<R>> handler2)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Each case breaks after its single call, so exactly one action runs.
        /// </summary>
        public void Switch(Action<T0> handler0, Action<T1> handler1, Action<T2> handler2) {
            switch(index) {
                case 0: handler0(value0); break;
                case 1: handler1(value1); break;
                case 2: handler2(value2); break;
                default: throw new NotSupportedException("T" + index);
            }
        }

        /// <summary>
        /// Returns the chosen handler's Task unawaited. An unknown tag throws before any handler
        /// runs.
        /// </summary>
        public Task SwitchAsync(Func<T0, Task> handler0, Func<T1, Task> handler1, Func<T2, Task> handler2)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Each TryGetValue overload compares index with its own tag and returns false, with value
        /// left at default, for any other case.
        /// </summary>
        public bool TryGetValue(out T0 value) {
            value = default!;
            if(index != 0) return false;
            value = value0;
            return true;
        }
        public bool TryGetValue(out T1 value) {
            value = default!;
            if(index != 1) return false;
            value = value1;
            return true;
        }
        public bool TryGetValue(out T2 value) {
            value = default!;
            if(index != 2) return false;
            value = value2;
            return true;
        }

        /// <summary>
        /// Labels use the type parameter position, not the runtime type name, so OneOf&lt;int, int,
        /// string&gt; built from a T1 of 7 prints T1: 7.
        /// </summary>
        public override string ToString() {
            return index switch {
                0 => "T0: " + value0,
                1 => "T1: " + value1,
                2 => "T2: " + value2,
                _ => "?",
            };
        }
    }

    /// <summary>
    /// A struct implementation of a typed union of 4 types.
    /// </summary>
    public readonly struct OneOf<T0, T1, T2, T3> {
        private readonly T0 value0;
        private readonly T1 value1;
        private readonly T2 value2;
        private readonly T3 value3;
        /// <summary>
        /// Tags 0 to 3. Only the value field that matches the tag is ever read.
        /// </summary>
        private readonly byte index;

        /// <summary>
        /// Expression-bodied like the smaller unions. index stays 0, the T0 tag.
        /// </summary>
        public OneOf(T0 value)
            => this.value0 = value;

        public OneOf(T1 value) {
            this.value1 = value;
            this.index = 1;
        }

        public OneOf(T2 value) {
            this.value2 = value;
            this.index = 2;
        }

        /// <summary>
        /// Tag 3 is the highest any constructor of this struct sets.
        /// </summary>
        public OneOf(T3 value) {
            this.value3 = value;
            this.index = 3;
        }

        /// <summary>
        /// Four-way dispatch. The default arm throws NotSupportedException with a message such as
        /// T4, which no constructor can produce.
        /// </summary>
        public R Match<R>(Func<T0, R> handler0, Func<T1, R> handler1, Func<T2, R> handler2, Func<T3, R> handler3)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Same dispatch as the Match above, returning the chosen handler's Task unawaited.
        /// </summary>
        public Task<R> Match<R>(Func<T0, Task<R>> handler0, Func<T1, Task<R>> handler1, Func<T2, Task<R>> handler2, Func<T3, Task<R>> handler3)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Exactly one of the four actions runs; the others are not touched.
        /// </summary>
        public void Switch(Action<T0> handler0, Action<T1> handler1, Action<T2> handler2, Action<T3> handler3) {
            switch(index) {
                case 0: handler0(value0); break;
                case 1: handler1(value1); break;
                case 2: handler2(value2); break;
                case 3: handler3(value3); break;
                default: throw new NotSupportedException("T" + index);
            }
        }

        /// <summary>
        /// Async four-way switch that returns the selected handler's Task as is.
        /// </summary>
        public Task SwitchAsync(Func<T0, Task> handler0, Func<T1, Task> handler1, Func<T2, Task> handler2, Func<T3, Task> handler3)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Fails for tags 1 to 3 and then leaves value at default(T0).
        /// </summary>
        public bool TryGetValue(out T0 value) {
            value = default!;
            if(index != 0) return false;
            value = value0;
            return true;
        }
        public bool TryGetValue(out T1 value) {
            value = default!;
            if(index != 1) return false;
            value = value1;
            return true;
        }
        public bool TryGetValue(out T2 value) {
            value = default!;
            if(index != 2) return false;
            value = value2;
            return true;
        }
        /// <summary>
        /// Returns true only for instances built from a T3.
        /// </summary>
        public bool TryGetValue(out T3 value) {
            value = default!;
            if(index != 3) return false;
            value = value3;
            return true;
        }

        /// <summary>
        /// Text for an unknown tag is a single ?. No constructor leaves such a tag, so ToString
        /// does not throw the way Match does.
        /// </summary>
        public override string ToString() {
            return index switch {
                0 => "T0: " + value0,
                1 => "T1: " + value1,
                2 => "T2: " + value2,
                3 => "T3: " + value3,
                _ => "?",
            };
        }
    }

    /// <summary>
    /// A struct implementation of a typed union of 5 types.
    /// </summary>
    public readonly struct OneOf<T0, T1, T2, T3, T4> {
        private readonly T0 value0;
        private readonly T1 value1;
        private readonly T2 value2;
        private readonly T3 value3;
        private readonly T4 value4;
        /// <summary>
        /// Tags 0 to 4 select value0 to value4.
        /// </summary>
        private readonly byte index;

        /// <summary>
        /// index is left at 0 here as well, so default instances of this union also read as T0.
        /// </summary>
        public OneOf(T0 value)
            => this.value0 = value;

        public OneOf(T1 value) {
            this.value1 = value;
            this.index = 1;
        }

        public OneOf(T2 value) {
            this.value2 = value;
            this.index = 2;
        }

        public OneOf(T3 value) {
            this.value3 = value;
            this.index = 3;
        }

        /// <summary>
        /// Tag 4 is the highest tag this struct uses.
        /// </summary>
        public OneOf(T4 value) {
            this.value4 = value;
            this.index = 4;
        }

        /// <summary>
        /// Five-way dispatch. An instance built from a T3 calls only handler3, and index 5 or above
        /// would throw.
        /// </summary>
        public R Match<R>(Func<T0, R> handler0, Func<T1, R> handler1, Func<T2, R> handler2, Func<T3, R> handler3, Func<T4, R> handler4)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Task form of the five-way Match; the chosen handler's Task is not awaited here.
        /// </summary>
        public Task<R> Match<R>(Func<T0, Task<R>> handler0, Func<T1, Task<R>> handler1, Func<T2, Task<R>> handler2, Func<T3, Task<R>> handler3, Func<T4, Task<R>> handler4)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// One action per tag, and the default case throws rather than silently doing nothing.
        /// </summary>
        public void Switch(Action<T0> handler0, Action<T1> handler1, Action<T2> handler2, Action<T3> handler3, Action<T4> handler4) {
            switch(index) {
                case 0: handler0(value0); break;
                case 1: handler1(value1); break;
                case 2: handler2(value2); break;
                case 3: handler3(value3); break;
                case 4: handler4(value4); break;
                default: throw new NotSupportedException("T" + index);
            }
        }

        /// <summary>
        /// Returns the matching handler's Task as is, so the caller decides whether to await it.
        /// </summary>
        public Task SwitchAsync(Func<T0, Task> handler0, Func<T1, Task> handler1, Func<T2, Task> handler2, Func<T3, Task> handler3, Func<T4, Task> handler4)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Succeeds only for tag 0.
        /// </summary>
        public bool TryGetValue(out T0 value) {
            value = default!;
            if(index != 0) return false;
            value = value0;
            return true;
        }
        public bool TryGetValue(out T1 value) {
            value = default!;
            if(index != 1) return false;
            value = value1;
            return true;
        }
        public bool TryGetValue(out T2 value) {
            value = default!;
            if(index != 2) return false;
            value = value2;
            return true;
        }
        public bool TryGetValue(out T3 value) {
            value = default!;
            if(index != 3) return false;
            value = value3;
            return true;
        }
        /// <summary>
        /// Returns true only for tag 4. Otherwise value stays default(T4).
        /// </summary>
        public bool TryGetValue(out T4 value) {
            value = default!;
            if(index != 4) return false;
            value = value4;
            return true;
        }

        /// <summary>
        /// Same labelling as the smaller unions, extended to T4.
        /// </summary>
        public override string ToString() {
            return index switch {
                0 => "T0: " + value0,
                1 => "T1: " + value1,
                2 => "T2: " + value2,
                3 => "T3: " + value3,
                4 => "T4: " + value4,
                _ => "?",
            };
        }
    }

    /// <summary>
    /// A struct implementation of a typed union of 6 types.
    /// </summary>
    public readonly struct OneOf<T0, T1, T2, T3, T4, T5> {
        private readonly T0 value0;
        private readonly T1 value1;
        private readonly T2 value2;
        private readonly T3 value3;
        private readonly T4 value4;
        private readonly T5 value5;
        /// <summary>
        /// Tags 0 to 5 select value0 to value5, and the tag never changes after construction.
        /// </summary>
        private readonly byte index;

        /// <summary>
        /// index stays at its default 0, so this constructor and default(OneOf&lt;T0, T1, T2, T3,
        /// T4, T5&gt;) both give the T0 case.
        /// </summary>
        public OneOf(T0 value)
            => this.value0 = value;

        public OneOf(T1 value) {
            this.value1 = value;
            this.index = 1;
        }

        public OneOf(T2 value) {
            this.value2 = value;
            this.index = 2;
        }

        public OneOf(T3 value) {
            this.value3 = value;
            this.index = 3;
        }

        public OneOf(T4 value) {
            this.value4 = value;
            this.index = 4;
        }

        /// <summary>
        /// Tag 5 is the highest tag used by any of these unions.
        /// </summary>
        public OneOf(T5 value) {
            this.value5 = value;
            this.index = 5;
        }

        /// <summary>
        /// Six-way dispatch. For example, an instance built from a T5 runs handler5 alone and
        /// returns its result.
        /// </summary>
        public R Match<R>(Func<T0, R> handler0, Func<T1, R> handler1, Func<T2, R> handler2, Func<T3, R> handler3, Func<T4, R> handler4, Func<T5, R> handler5)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                5 => handler5(value5),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Task form of the six-way Match, returning the chosen handler's Task unawaited.
        /// </summary>
        public Task<R> Match<R>(Func<T0, Task<R>> handler0, Func<T1, Task<R>> handler1, Func<T2, Task<R>> handler2, Func<T3, Task<R>> handler3, Func<T4, Task<R>> handler4, Func<T5, Task<R>> handler5)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                5 => handler5(value5),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Runs the single action for the stored case; any tag above 5 throws
        /// NotSupportedException.
        /// </summary>
        public void Switch(Action<T0> handler0, Action<T1> handler1, Action<T2> handler2, Action<T3> handler3, Action<T4> handler4, Action<T5> handler5) {
            switch(index) {
                case 0: handler0(value0); break;
                case 1: handler1(value1); break;
                case 2: handler2(value2); break;
                case 3: handler3(value3); break;
                case 4: handler4(value4); break;
                case 5: handler5(value5); break;
                default: throw new NotSupportedException("T" + index);
            }
        }

        /// <summary>
        /// Six-way async switch that hands back the chosen handler's Task directly.
        /// </summary>
        public Task SwitchAsync(Func<T0, Task> handler0, Func<T1, Task> handler1, Func<T2, Task> handler2, Func<T3, Task> handler3, Func<T4, Task> handler4, Func<T5, Task> handler5)
            => index switch {
                0 => handler0(value0),
                1 => handler1(value1),
                2 => handler2(value2),
                3 => handler3(value3),
                4 => handler4(value4),
                5 => handler5(value5),
                _ => throw new NotSupportedException("T" + index),
            };

        /// <summary>
        /// Returns false for every case but T0, with value left at default(T0).
        /// </summary>
        public bool TryGetValue(out T0 value) {
            value = default!;
            if(index != 0) return false;
            value = value0;
            return true;
        }
        public bool TryGetValue(out T1 value) {
            value = default!;
            if(index != 1) return false;
            value = value1;
            return true;
        }
        public bool TryGetValue(out T2 value) {
            value = default!;
            if(index != 2) return false;
            value = value2;
            return true;
        }
        public bool TryGetValue(out T3 value) {
            value = default!;
            if(index != 3) return false;
            value = value3;
            return true;
        }
        public bool TryGetValue(out T4 value) {
            value = default!;
            if(index != 4) return false;
            value = value4;
            return true;
        }
        /// <summary>
        /// True only for instances built from a T5.
        /// </summary>
        public bool TryGetValue(out T5 value) {
            value = default!;
            if(index != 5) return false;
            value = value5;
            return true;
        }

        /// <summary>
        /// Prints T5: plus the value for the last case, and ? for any tag no constructor sets.
        /// </summary>
        public override string ToString() {
            return index switch {
                0 => "T0: " + value0,
                1 => "T1: " + value1,
                2 => "T2: " + value2,
                3 => "T3: " + value3,
                4 => "T4: " + value4,
                5 => "T5: " + value5,
                _ => "?",
            };
        }
    }
}
